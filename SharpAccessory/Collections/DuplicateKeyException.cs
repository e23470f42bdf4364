using System;

namespace SharpAccessory.Collections
{
    /// <summary>
    /// Represents the error that occurs if a key is added to a collection that already holds it.
    /// </summary>
    [Serializable]
    public class DuplicateKeyException : ArgumentException
    {
        #region Fields

        /// <summary>
        /// Specifies the key of the default message.
        /// </summary>
        private const string DefaultMessage = "DuplicateKeyException.DefaultMessage";

        /// <summary>
        /// Stores the duplicate key.
        /// </summary>
        private string key;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the duplicate key.
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateKeyException"/> class with a default message.
        /// </summary>
        /// <param name="key">The duplicate key.</param>
        public DuplicateKeyException(string key)
            : this(Internals.Strings[DefaultMessage, key], key)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateKeyException"/> class.
        /// </summary>
        /// <param name="message">The message of the error.</param>
        /// <param name="key">The duplicate key.</param>
        public DuplicateKeyException(string message, string key)
            : base(message)
        {
            this.key = key;
        }

        #endregion
    }
}
