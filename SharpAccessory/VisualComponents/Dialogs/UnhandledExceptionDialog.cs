using System;
using System.Drawing;
using System.Windows.Forms;

namespace SharpAccessory.VisualComponents.Dialogs
{
    /// <summary>
    /// Represents the dialog that reports an exception that nothing handled.
    /// </summary>
    public class UnhandledExceptionDialog : Form
    {
        #region Fields

        /// <summary>
        /// Specifies the key of the message.
        /// </summary>
        private const string Message = "UnhandledExceptionDialog.Message";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnhandledExceptionDialog"/> class.
        /// </summary>
        /// <param name="exception">The exception to report.</param>
        public UnhandledExceptionDialog(Exception exception)
        {
            Accessory.EnsureNotNull("exception", exception);
            Text = Accessory.Title;
            Icon = Accessory.Icon;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(480, 300);
            Label label = new Label();
            label.Text = Internals.Strings[Message];
            label.Dock = DockStyle.Top;
            TextBox details = new TextBox();
            details.Multiline = true;
            details.ReadOnly = true;
            details.ScrollBars = ScrollBars.Both;
            details.Text = exception.ToString();
            details.Dock = DockStyle.Fill;
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Dock = DockStyle.Bottom;
            Controls.Add(details);
            Controls.Add(label);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the dialog for an exception and waits until the user closes it.
        /// </summary>
        /// <param name="exception">The exception to report.</param>
        public static void ShowDialogShortcut(Exception exception)
        {
            using (UnhandledExceptionDialog dialog = new UnhandledExceptionDialog(exception))
            {
                dialog.ShowDialog();
            }
        }

        #endregion
    }
}
