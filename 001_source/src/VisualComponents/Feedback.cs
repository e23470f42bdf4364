using System.Drawing;

namespace SharpAccessory.GenericBusinessClient.VisualComponents
{
    /// <summary>
    /// Represents feedback.
    /// </summary>
    public class Feedback
    {
        #region Fields

        /// <summary>
        /// Stores the image of the feedback.
        /// </summary>
        private Bitmap image;

        /// <summary>
        /// Stores the text of the feedback.
        /// </summary>
        private string text;

        /// <summary>
        /// Stores the length of the feedback.
        /// </summary>
        private int length;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the image of the feedback.
        /// </summary>
        public virtual Bitmap Image
        {
            get
            {
                return image;
            }
            set
            {
                // The bitmap is kept by reference and this class never disposes it.
                image = value;
            }
        }

        /// <summary>
        /// Gets or sets the length of the feedback.
        /// </summary>
        public virtual int Length
        {
            get { return length; }
            // The value is not checked, so zero or negative values are stored as given.
            set { length = value; }
        }

        /// <summary>
        /// Gets or sets the text of the feedback.
        /// </summary>
        public virtual string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Feedback"/> class.
        /// </summary>
        public Feedback()
        {
            // Text starts empty rather than null. Image stays null until it is set, so readers
            // must allow for a missing image.
            image = null;
            length = 0;
            text = "";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Feedback"/> class with the specified values.
        /// </summary>
        /// <param name="image">A <see cref="Bitmap"/> that specifies the image of the feedback.</param>
        /// <param name="text">A string that specifies the text of the feedback.</param>
        public Feedback(Bitmap image, string text)
        {
            this.image = image;
            // The text is stored as given, so null is kept here, unlike the empty default of the
            // other constructor.
            this.text = text;
            length = 0;
        }

        #endregion
    }
}
