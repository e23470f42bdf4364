using System.Drawing;
using System.Windows.Forms;

namespace SharpAccessory.VisualComponents
{
    /// <summary>
    /// Represents a control whose styles can be set from outside and whose scaling can be switched off.
    /// </summary>
    public class ControlEx : Control
    {
        #region Fields

        /// <summary>
        /// Stores whether scaling is ignored.
        /// </summary>
        private bool ignoreScaleControl;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the control keeps its size when its container is scaled.
        /// </summary>
        public bool IgnoreScaleControl
        {
            get
            {
                return ignoreScaleControl;
            }
            set
            {
                ignoreScaleControl = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets a style of the control.
        /// </summary>
        /// <param name="flag">The style.</param>
        /// <param name="value"><c>true</c> to apply the style; otherwise <c>false</c>.</param>
        public new void SetStyle(ControlStyles flag, bool value)
        {
            base.SetStyle(flag, value);
        }

        /// <summary>
        /// Scales the control unless <see cref="IgnoreScaleControl"/> is set.
        /// </summary>
        /// <param name="factor">The scaling factor.</param>
        /// <param name="specified">The bounds to scale.</param>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            if (!ignoreScaleControl)
            {
                base.ScaleControl(factor, specified);
            }
        }

        #endregion
    }
}
