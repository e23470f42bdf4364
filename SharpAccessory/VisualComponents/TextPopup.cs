using System;
using System.Drawing;
using System.Windows.Forms;

namespace SharpAccessory.VisualComponents
{
    /// <summary>
    /// Represents a borderless popup window that shows an image, a caption and a text.
    /// </summary>
    public class TextPopup : Form
    {
        #region Fields

        /// <summary>
        /// Specifies the margin around the content at 96 dpi.
        /// </summary>
        private const int MARGIN = 8;

        /// <summary>
        /// Specifies the window message that gives a window the keyboard focus.
        /// </summary>
        private const int WM_SETFOCUS = 0x0007;

        /// <summary>
        /// Stores the font of the caption.
        /// </summary>
        private Font hFont;

        /// <summary>
        /// Stores the font of the text.
        /// </summary>
        private Font lFont;

        /// <summary>
        /// Stores the caption.
        /// </summary>
        private string caption;

        /// <summary>
        /// Stores the image.
        /// </summary>
        private Image image;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the font of the caption; setting it releases the font it replaces.
        /// </summary>
        public Font HFont
        {
            get
            {
                return hFont;
            }
            set
            {
                // The replaced font is released here, so the caller must not keep using the old
                // one.
                hFont.Dispose();
                hFont = value;
                UpdateSize();
            }
        }

        /// <summary>
        /// Gets the font of the text; the owner of the popup releases it with the popup.
        /// </summary>
        public Font LFont
        {
            get
            {
                return lFont;
            }
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                caption = value;
                UpdateSize();
            }
        }

        /// <summary>
        /// Gets or sets the image shown left of the caption.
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
                UpdateSize();
            }
        }

        /// <summary>
        /// Gets that the popup does not take the focus when it is shown.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TextPopup"/> class.
        /// </summary>
        public TextPopup()
        {
            FormBorderStyle = FormBorderStyle.None;
            // Manual start position makes the Location set in Show(Point) take effect.
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = SystemColors.Info;
            ForeColor = SystemColors.InfoText;
            // Both fonts derive from the form's font. UpdateSize does nothing until both exist, so
            // the popup is sized only by the call below.
            hFont = new Font(Font, FontStyle.Bold);
            lFont = new Font(Font, FontStyle.Regular);
            // Starts empty rather than null, so measuring and drawing always have a string.
            caption = "";
            UpdateSize();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the popup at the specified screen location.
        /// </summary>
        /// <param name="screenLocation">The upper left corner on the screen.</param>
        public void Show(Point screenLocation)
        {
            Location = screenLocation;
            Show();
        }

        /// <summary>
        /// Releases the popup on its own thread, also if another thread disposes it, so that
        /// it leaves the screen.
        /// </summary>
        /// <param name="disposing">Whether managed resources are released.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && IsHandleCreated && InvokeRequired)
            {
                // Disposal from another thread is queued to the thread that owns the handle and
                // skipped here. There, InvokeRequired is false and the base disposal runs.
                BeginInvoke(new MethodInvoker(Dispose));
                return;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gives the keyboard focus back to the control that had it, as the popup is shown
        /// without activation also where the platform activates it.
        /// </summary>
        /// <param name="m">The window message.</param>
        protected override void WndProc(ref Message m)
        {
            // For WM_SETFOCUS, WParam holds the window losing focus. Focus goes back to it and the
            // message is swallowed. A handle that maps to no control gets the default handling.
            if (m.Msg == WM_SETFOCUS)
            {
                Control previous = FromHandle(m.WParam);
                if (previous != null)
                {
                    previous.Focus();
                    return;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Raises the text changed event and fits the size to the new text.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            UpdateSize();
        }

        /// <summary>
        /// Draws the image, the caption and the text.
        /// </summary>
        /// <param name="e">The paint event arguments.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int margin = GetMargin();
            int x = margin;
            if (image != null)
            {
                e.Graphics.DrawImage(image, margin, margin, image.Width, image.Height);
                x += image.Width + margin;
            }
            // Drawing measures the caption exactly as UpdateSize does, so the text lands directly
            // below it and inside the client area.
            Size captionSize = TextRenderer.MeasureText(caption, hFont);
            TextRenderer.DrawText(e.Graphics, caption, hFont, new Point(x, margin), ForeColor);
            TextRenderer.DrawText(e.Graphics, Text, lFont, new Point(x, margin + captionSize.Height), ForeColor);
        }

        /// <summary>
        /// Fits the size of the popup to its content.
        /// </summary>
        private void UpdateSize()
        {
            // Property changes may arrive before the constructor has created both fonts.
            if (hFont == null || lFont == null)
            {
                return;
            }
            int margin = GetMargin();
            Size captionSize = TextRenderer.MeasureText(caption, hFont);
            Size textSize = TextRenderer.MeasureText(Text, lFont);
            // Caption and text are stacked, so the width is the wider of the two and the heights
            // add up.
            int width = System.Math.Max(captionSize.Width, textSize.Width);
            int height = captionSize.Height + textSize.Height;
            if (image != null)
            {
                // The image sits to the left with one margin of gap, and the content is at least
                // as tall as the image.
                width += image.Width + margin;
                height = System.Math.Max(height, image.Height);
            }
            // The margin is added on both sides of each axis.
            ClientSize = new Size(width + 2 * margin, height + 2 * margin);
        }

        /// <summary>
        /// Gets the margin around the content in pixels.
        /// </summary>
        /// <returns>The margin.</returns>
        private static int GetMargin()
        {
            // The cast truncates. A factor of 1.5 gives 12 pixels, and 1.25 gives 10.
            return (int) (MARGIN * VisualComponent.OptimalScalingFactor);
        }

        #endregion
    }
}
