using System;

namespace SharpAccessory.Collections
{
    /// <summary>
    /// Represents an ordered collection of arguments, given as key value pairs, that cannot be changed.
    /// </summary>
    [Serializable]
    public class ArgumentCollection : ReadOnlyCollection<KeyValuePair>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumentCollection"/> class.
        /// </summary>
        /// <param name="arguments">The arguments of the collection.</param>
        public ArgumentCollection(KeyValuePair[] arguments)
            : base(arguments, false)
        {
        }

        #endregion
    }
}
