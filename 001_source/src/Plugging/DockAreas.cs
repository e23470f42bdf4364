using System.Windows.Forms;

namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Represents the panels at the borders of the program window where plugins dock their controls.
    /// </summary>
    public class DockAreas
    {
        #region Fields

        /// <summary>
        /// Stores the left panel.
        /// </summary>
        private Panel left;

        /// <summary>
        /// Stores the top panel.
        /// </summary>
        private Panel top;

        /// <summary>
        /// Stores the right panel.
        /// </summary>
        private Panel right;

        /// <summary>
        /// Stores the bottom panel.
        /// </summary>
        private Panel bottom;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the left panel.
        /// </summary>
        public Panel Left
        {
            // Read-only, so the set of panels never changes after construction. The returned Panel
            // is shared, though, and controls a plugin adds to it change that panel for everyone
            // holding it.
            get
            {
                return left;
            }
        }

        /// <summary>
        /// Gets the top panel.
        /// </summary>
        public Panel Top
        {
            get
            {
                return top;
            }
        }

        /// <summary>
        /// Gets the right panel.
        /// </summary>
        public Panel Right
        {
            get
            {
                return right;
            }
        }

        /// <summary>
        /// Gets the bottom panel.
        /// </summary>
        public Panel Bottom
        {
            get
            {
                return bottom;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DockAreas"/> class.
        /// </summary>
        /// <param name="left">The left panel.</param>
        /// <param name="top">The top panel.</param>
        /// <param name="right">The right panel.</param>
        /// <param name="bottom">The bottom panel.</param>
        public DockAreas(Panel left, Panel top, Panel right, Panel bottom)
        {
            // Stored as given with no null checks, so a side can be null and callers must test for
            // it.
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        #endregion
    }
}
