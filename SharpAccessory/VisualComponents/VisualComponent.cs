using System;
using System.Drawing;
using System.Windows.Forms;

namespace SharpAccessory.VisualComponents
{
    /// <summary>
    /// Provides helpers for visual components.
    /// </summary>
    public static class VisualComponent
    {
        #region Fields

        /// <summary>
        /// Stores the optimal scaling factor.
        /// </summary>
        private static float optimalScalingFactor;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the factor by which sizes of 96 dpi designs are scaled to the screen resolution.
        /// </summary>
        public static float OptimalScalingFactor
        {
            get
            {
                if (optimalScalingFactor == 0)
                {
                    using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        optimalScalingFactor = graphics.DpiX / 96f;
                    }
                }
                return optimalScalingFactor;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ensures that bounds are visible on a screen.
        /// </summary>
        /// <param name="bounds">The bounds, for example of a window.</param>
        /// <returns>The bounds if they are visible on a screen; otherwise the bounds moved and cut into the primary screen.</returns>
        public static Rectangle EnsureVisible(Rectangle bounds)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.IntersectsWith(bounds))
                {
                    return bounds;
                }
            }
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            return new Rectangle(area.Location, new Size(System.Math.Min(bounds.Width, area.Width), System.Math.Min(bounds.Height, area.Height)));
        }

        /// <summary>
        /// Creates a bitmap of a control as it is drawn.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns>The bitmap.</returns>
        public static Bitmap CreateBitmap(Control control)
        {
            Accessory.EnsureNotNull("control", control);
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        #endregion
    }
}
