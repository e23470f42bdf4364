using System.ComponentModel;

namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Represents the arguments of the message that hides the active plugin; the plugin may cancel it.
    /// </summary>
    public class HideEventArgs : CancelEventArgs
    {
        #region Fields

        /// <summary>
        /// Stores the full name of the plugin about to be shown.
        /// </summary>
        private string name;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the full name of the plugin about to be shown.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HideEventArgs"/> class.
        /// </summary>
        /// <param name="name">The full name of the plugin about to be shown.</param>
        public HideEventArgs(string name)
        {
            // Cancel comes from CancelEventArgs and starts false. A handler sets it true to keep
            // the active plugin shown.
            this.name = name;
        }

        #endregion
    }
}
