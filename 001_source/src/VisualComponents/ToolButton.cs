using System.Windows.Forms;

namespace SharpAccessory.GenericBusinessClient.VisualComponents
{
    /// <summary>
    /// Represents a button that the active plugin shows in the program tool bar.
    /// </summary>
    public class ToolButton : ToolStripButton
    {
        #region Fields

        /// <summary>
        /// Stores the shortcut keys.
        /// </summary>
        private Keys shortcutKeys;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the command key that clicks the button.
        /// </summary>
        public Keys ShortcutKeys
        {
            // Defaults to Keys.None. Only ProgramToolBar.ProcessCmdKey reads it, matching the
            // whole key value exactly, modifiers included.
            get
            {
                return shortcutKeys;
            }
            set
            {
                shortcutKeys = value;
            }
        }

        #endregion
    }
}
