using System;

namespace SharpAccessory
{
    /// <summary>
    /// Represents the error that occurs if an argument lies outside its allowed range.
    /// </summary>
    [Serializable]
    public class ArgumentRangeException : ArgumentOutOfRangeException
    {
        #region Fields

        /// <summary>
        /// Specifies the key of the default message.
        /// </summary>
        private const string DefaultMessage = "ArgumentRangeException.DefaultMessage";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumentRangeException"/> class.
        /// </summary>
        /// <param name="name">The name of the argument.</param>
        /// <param name="value">The value of the argument.</param>
        /// <param name="min">The smallest allowed value.</param>
        /// <param name="max">The largest allowed value.</param>
        public ArgumentRangeException(string name, object value, object min, object max)
            : base(name, value, Internals.Strings[DefaultMessage, min, max])
        {
        }

        #endregion
    }
}
