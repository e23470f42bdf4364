using System;

namespace SharpAccessory.Collections
{
    /// <summary>
    /// Represents a pair of a string key and a string value.
    /// </summary>
    [Serializable]
    public struct KeyValuePair
    {
        #region Fields

        /// <summary>
        /// Stores the key.
        /// </summary>
        private string key;

        /// <summary>
        /// Stores the value.
        /// </summary>
        private string value;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a new, empty key value pair.
        /// </summary>
        public static KeyValuePair Empty
        {
            get
            {
                KeyValuePair kvp = new KeyValuePair();
                kvp.key = "";
                kvp.value = "";
                return kvp;
            }
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        #endregion
    }
}
