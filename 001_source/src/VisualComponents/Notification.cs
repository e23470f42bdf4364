using System;
using System.Windows.Forms;

using SharpAccessory.Resources;

namespace SharpAccessory.GenericBusinessClient.VisualComponents
{
    /// <summary>
    /// Represents a notification.
    /// </summary>
    public sealed class Notification
    {
        #region Fields

        /// <summary>
        /// Stores the click event.
        /// </summary>
        private EventHandler click;

        /// <summary>
        /// Stores whether this instance needs disposition on the click event.
        /// </summary>
        private bool autoDispose;

        /// <summary>
        /// Stores a custom tag object.
        /// </summary>
        private object tag;

        /// <summary>
        /// Stores the menu item.
        /// </summary>
        private ToolStripMenuItem item;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance needs disposition on the click event.
        /// </summary>
        public bool AutoDispose
        {
            get
            {
                return autoDispose;
            }
            set
            {
                autoDispose = value;
            }
        }

        /// <summary>
        /// Gets or sets a custom tag object.
        /// </summary>
        public object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        /// <summary>
        /// Gets or sets the descriptive text of this notification.
        /// </summary>
        public string Text
        {
            get
            {
                return item.Text;
            }
            set
            {
                item.Text = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the notification has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                // This reads the menu item's state, so disposing _Item directly also counts as
                // disposed.
                return item.IsDisposed;
            }
        }

        /// <summary>
        /// Gets the inner menu item.
        /// </summary>
        internal ToolStripMenuItem _Item
        {
            get
            {
                return item;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs if the notification has been clicked.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                click += value;
            }
            remove
            {
                click -= value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Notification"/> class.
        /// </summary>
        public Notification()
        {
            // The item must exist first, because Text, IsDisposed and Dispose all go through it.
            item = new ToolStripMenuItem();
            item.Image = TangoIconSet.LoadIcon(TangoIcon.ActionInfo16);
            // This links the menu item back to its owner, so code holding only the item can reach
            // this notification.
            item.Tag = this;
            // Clicking the menu item takes the same path as RaiseClick, including the automatic
            // disposal.
            item.Click += (c, e) =>
            {
                RaiseClick();
            };
            // By default a notification is disposed on its first click.
            autoDispose = true;
            tag = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // Only the menu item is disposed. Click subscribers stay attached, and Text still
            // reads from the disposed item.
            item.Dispose();
        }

        /// <summary>
        /// Raises the click event.
        /// </summary>
        public void RaiseClick()
        {
            // Disposal comes before the handlers run, so in auto-dispose mode they already see
            // IsDisposed as true. Changing the order would change what they see.
            if (autoDispose)
            {
                Dispose();
            }
            if (click != null)
            {
                click(this, new EventArgs());
            }
        }

        #endregion
    }
}
