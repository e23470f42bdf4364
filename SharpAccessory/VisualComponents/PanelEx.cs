using System.Windows.Forms;

namespace SharpAccessory.VisualComponents
{
    /// <summary>
    /// Represents a panel whose styles can be set from outside.
    /// </summary>
    public class PanelEx : Panel
    {
        #region Methods

        /// <summary>
        /// Sets a style of the panel.
        /// </summary>
        /// <param name="flag">The style.</param>
        /// <param name="value"><c>true</c> to apply the style; otherwise <c>false</c>.</param>
        public new void SetStyle(ControlStyles flag, bool value)
        {
            // Control.SetStyle is protected. This forwards to it so code outside the panel can
            // change styles.
            base.SetStyle(flag, value);
        }

        #endregion
    }
}
