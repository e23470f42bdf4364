using System.Drawing;
using System.Windows.Forms;

namespace SharpAccessory.GenericBusinessClient.VisualComponents
{
    /// <summary>
    /// Represents the banner at the top of the program window: an image on the back color.
    /// </summary>
    public class Banner : Control
    {
        #region Fields

        /// <summary>
        /// Stores the image.
        /// </summary>
        private Image image;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the image drawn at the left of the banner.
        /// </summary>
        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
                // Invalidate makes the new image appear without waiting for another paint.
                Invalidate();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Banner"/> class.
        /// </summary>
        public Banner()
        {
            // The whole control is repainted on resize because the back color fills the area the
            // image does not cover. Double buffering avoids flicker while doing so.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Draws the image.
        /// </summary>
        /// <param name="e">The paint event arguments.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (image != null)
            {
                // The image is drawn at its own pixel size from the top-left corner. It is not
                // scaled to the banner height, so taller images are clipped.
                e.Graphics.DrawImage(image, 0, 0, image.Width, image.Height);
            }
        }

        #endregion
    }
}
