namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Represents a message between the host and a plugin.
    /// </summary>
    public struct PluginMessage
    {
        #region Fields

        /// <summary>
        /// Stores the message.
        /// </summary>
        private PluginMessages message;

        /// <summary>
        /// Stores the first parameter.
        /// </summary>
        private object lParam;

        /// <summary>
        /// Stores the second parameter.
        /// </summary>
        private object hParam;

        /// <summary>
        /// Stores the result.
        /// </summary>
        private object result;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the message.
        /// </summary>
        public PluginMessages Message
        {
            get
            {
                return message;
            }
        }

        /// <summary>
        /// Gets the first parameter.
        /// </summary>
        public object LParam
        {
            get
            {
                return lParam;
            }
        }

        /// <summary>
        /// Gets the second parameter.
        /// </summary>
        public object HParam
        {
            get
            {
                return hParam;
            }
        }

        /// <summary>
        /// Gets or sets the result that the receiver gives back.
        /// </summary>
        public object Result
        {
            get
            {
                return result;
            }
            // Result is the only writable member. Because messages travel by ref, a receiver's
            // assignment reaches the sender; passed by value it would be lost.
            set
            {
                result = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginMessage"/> structure without a result.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="lparam">The first parameter.</param>
        /// <param name="hparam">The second parameter.</param>
        public PluginMessage(PluginMessages message, object lparam, object hparam)
        {
            this.message = message;
            lParam = lparam;
            hParam = hparam;
            // A struct constructor must assign every field. Result starts null, which Plugin's
            // base handlers test with ?? to tell that the plugin gave no answer.
            result = null;
        }

        #endregion
    }
}
