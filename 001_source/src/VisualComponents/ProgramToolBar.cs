using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using SharpAccessory.GenericBusinessClient.Plugging;
using SharpAccessory.GenericBusinessClient.Resources;

namespace SharpAccessory.GenericBusinessClient.VisualComponents
{
    /// <summary>
    /// Represents the program tool bar: the homepage buttons, the tool buttons of the active
    /// plugin and the notifications.
    /// </summary>
    public class ProgramToolBar : ToolStrip
    {
        #region Fields

        /// <summary>
        /// Stores the homepage buttons.
        /// </summary>
        private List<ToolStripItem> homepageItems;

        /// <summary>
        /// Stores the tool buttons of the active plugin.
        /// </summary>
        private ToolButton[] toolButtons;

        /// <summary>
        /// Stores the button that drops the notifications down.
        /// </summary>
        private ToolStripDropDownButton notifications;

        /// <summary>
        /// Stores the homepage selected event.
        /// </summary>
        private HomepageEventHandler homepageSelected;

        #endregion

        #region Events

        /// <summary>
        /// Occurs if the user has chosen a homepage.
        /// </summary>
        public event HomepageEventHandler HomepageSelected
        {
            add
            {
                homepageSelected += value;
            }
            remove
            {
                homepageSelected -= value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramToolBar"/> class, docked at the top.
        /// </summary>
        public ProgramToolBar()
        {
            Dock = DockStyle.Top;
            GripStyle = ToolStripGripStyle.Hidden;
            homepageItems = new List<ToolStripItem>();
            toolButtons = new ToolButton[0];
            notifications = new ToolStripDropDownButton();
            // The memory stream is kept open because an image read with Image.FromStream needs its
            // stream for as long as the image lives.
            notifications.Image = Image.FromStream(new MemoryStream(Internals.Resources.Load(InternalResource.Notification)));
            notifications.Alignment = ToolStripItemAlignment.Right;
            notifications.Visible = false;
            // Hides the button once its last notification is removed from the drop-down;
            // ShowNotification makes it visible again.
            notifications.DropDown.ItemRemoved += (c, e) => { notifications.Visible = notifications.DropDownItems.Count > 0; };
            // Added now so notifications work before the first SetHomepages or SetToolButtons
            // call; UpdateItems then re-adds it last each time.
            Items.Add(notifications);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the buttons of the homepages in the given order.
        /// </summary>
        /// <param name="homepages">The homepages, or null for none.</param>
        public void SetHomepages(HomepageInfo[] homepages)
        {
            homepageItems.Clear();
            if (homepages != null)
            {
                foreach (HomepageInfo homepage in homepages)
                {
                    // Each lambda needs its own copy, so that a button reports its own homepage
                    // and not the one from the loop's last pass.
                    HomepageInfo selected = homepage;
                    homepageItems.Add(new ToolStripButton(homepage.Name, null, (c, e) => OnHomepageSelected(new HomepageEventArgs(selected))));
                }
                // The separator is added only after at least one button, so an empty array leaves
                // no lone separator.
                if (homepages.Length != 0)
                {
                    homepageItems.Add(new ToolStripSeparator());
                }
            }
            UpdateItems();
        }

        /// <summary>
        /// Shows the tool buttons of the active plugin.
        /// </summary>
        /// <param name="buttons">The tool buttons, or null for none.</param>
        public void SetToolButtons(ToolButton[] buttons)
        {
            // Null becomes an empty array, so ProcessCmdKey and UpdateItems can loop without a
            // null check.
            toolButtons = buttons ?? new ToolButton[0];
            UpdateItems();
        }

        /// <summary>
        /// Processes a command key: it clicks the enabled tool button with these shortcut keys.
        /// </summary>
        /// <param name="keyData">The command key.</param>
        /// <returns><c>true</c> if a tool button has been clicked; otherwise <c>false</c>.</returns>
        public bool ProcessCmdKey(Keys keyData)
        {
            // The first match in array order wins. A disabled button is skipped, so the same keys
            // can still reach a later enabled button.
            foreach (ToolButton button in toolButtons)
            {
                // Exact equality, modifier bits included, so Ctrl+Shift+S does not match a button
                // set to Ctrl+S.
                if (button.ShortcutKeys == keyData && button.Enabled)
                {
                    button.PerformClick();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a notification to the notifications drop down.
        /// </summary>
        /// <param name="notification">The notification.</param>
        public void ShowNotification(Notification notification)
        {
            Accessory.EnsureNotNull("notification", notification);
            // A notification stays listed until its item leaves the drop-down, which raises
            // ItemRemoved and may hide the button.
            notifications.DropDownItems.Add(notification._Item);
            notifications.Visible = true;
        }

        /// <summary>
        /// Raises the <see cref="HomepageSelected"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnHomepageSelected(HomepageEventArgs e)
        {
            if (homepageSelected != null)
            {
                homepageSelected(this, e);
            }
        }

        /// <summary>
        /// Puts the homepage buttons, the tool buttons and the notifications in the tool bar.
        /// </summary>
        private void UpdateItems()
        {
            // Layout is suspended so the strip lays out once for the whole rebuild. The order is
            // homepage buttons, their separator, tool buttons, then the right-aligned
            // notifications.
            SuspendLayout();
            Items.Clear();
            Items.AddRange(homepageItems.ToArray());
            Items.AddRange(toolButtons);
            Items.Add(notifications);
            ResumeLayout();
        }

        #endregion
    }
}
