using System;

namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Represents the arguments of the message that shows a plugin.
    /// </summary>
    public class ShowEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Stores the argument.
        /// </summary>
        private object argument;

        /// <summary>
        /// Stores the full name of the plugin shown before.
        /// </summary>
        private string oldName;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the argument given to show the plugin.
        /// </summary>
        public object Argument
        {
            get
            {
                return argument;
            }
        }

        /// <summary>
        /// Gets the full name of the plugin shown before, or an empty string.
        /// </summary>
        public string OldName
        {
            get
            {
                return oldName;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowEventArgs"/> class.
        /// </summary>
        /// <param name="argument">The argument given to show the plugin.</param>
        /// <param name="oldName">The full name of the plugin shown before, or an empty string.</param>
        public ShowEventArgs(object argument, string oldName)
        {
            // The argument is null when the plugin is shown through ShowPlugin(name), a homepage
            // selection or the automatic start after loading.
            this.argument = argument;
            // ProgramControl.ShowPlugin passes an empty string rather than null when no plugin was
            // shown before, so handlers can compare OldName without a null check.
            this.oldName = oldName;
        }

        #endregion
    }
}
