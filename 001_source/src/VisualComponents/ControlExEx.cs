using System.Windows.Forms;

using SharpAccessory.VisualComponents;

namespace SharpAccessory.GenericBusinessClient.VisualComponents
{
    /// <summary>
    /// Raises PreviewCmdKey before the normal command key processing, so subscribers can take a key
    /// first.
    /// </summary>
    public class ControlExEx : ControlEx
    {
        #region Fields

        /// <summary>
        /// Stores the preview command key event.
        /// </summary>
        private KeyEventHandler previewCmdKey;

        #endregion

        #region Events

        /// <summary>
        /// Occurs if the user is trying to send a command key code.
        /// </summary>
        public event KeyEventHandler PreviewCmdKey
        {
            add
            {
                previewCmdKey += value;
            }
            remove
            {
                previewCmdKey -= value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Processes a command key.
        /// </summary>
        /// <param name="msg">The Windows <see cref="Message"/> to process.</param>
        /// <param name="keyData">One of the <see cref="Keys"/> values that represents the key to process.</param>
        /// <returns><c>true</c> if the character was processed by the control; otherwise, <c>false</c>.</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Each key gets a new KeyEventArgs with Handled false. If nothing subscribes, the key
            // always goes on to base processing.
            KeyEventArgs e = new KeyEventArgs(keyData);
            if (previewCmdKey != null)
            {
                previewCmdKey(this, e);
            }
            // Returning true skips base processing. Any single subscriber that sets Handled stops
            // the key for all.
            if (e.Handled)
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion
    }
}
