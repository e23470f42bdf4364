using System;

namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Represents the arguments of a homepage event.
    /// </summary>
    public class HomepageEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Stores the homepage.
        /// </summary>
        private HomepageInfo homepage;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the homepage.
        /// </summary>
        public HomepageInfo Homepage
        {
            get
            {
                return homepage;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HomepageEventArgs"/> class.
        /// </summary>
        /// <param name="homepage">The homepage.</param>
        public HomepageEventArgs(HomepageInfo homepage)
        {
            // HomepageInfo is a struct, so this stores a copy. Later changes to the caller's
            // value, such as setting Plugin, do not reach it.
            this.homepage = homepage;
        }

        #endregion
    }
}
