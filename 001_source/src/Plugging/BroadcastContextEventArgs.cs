using System;

namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Represents the arguments of a context that a plugin broadcasts to all plugins.
    /// </summary>
    public class BroadcastContextEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Stores the context.
        /// </summary>
        private object context;

        /// <summary>
        /// Stores the name of the context.
        /// </summary>
        private string name;

        /// <summary>
        /// Stores the full name of the sending plugin.
        /// </summary>
        private string sender;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the context.
        /// </summary>
        public object Context
        {
            // Typed as object, so a handler has to cast it to the type it expects.
            get
            {
                return context;
            }
        }

        /// <summary>
        /// Gets the name of the context.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the full name of the sending plugin.
        /// </summary>
        public string Sender
        {
            // This is the broadcasting plugin. The plugin raising the event passes itself as the
            // handler's sender argument, so the two can differ.
            get
            {
                return sender;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BroadcastContextEventArgs"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="name">The name of the context.</param>
        /// <param name="sender">The full name of the sending plugin.</param>
        public BroadcastContextEventArgs(object context, string name, string sender)
        {
            // Stored as given with no null checks, so handlers may receive null values.
            this.context = context;
            this.name = name;
            this.sender = sender;
        }

        #endregion
    }
}
