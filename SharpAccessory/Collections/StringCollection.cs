using System;

namespace SharpAccessory.Collections
{
    /// <summary>
    /// Represents an ordered collection of strings that cannot be changed.
    /// </summary>
    [Serializable]
    public class StringCollection : ReadOnlyCollection<string>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StringCollection"/> class.
        /// </summary>
        /// <param name="items">The strings of the collection.</param>
        public StringCollection(string[] items)
            : base(items, false)
        {
        }

        #endregion
    }
}
