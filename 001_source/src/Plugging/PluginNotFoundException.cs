using System;

namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Represents the error that occurs if no loaded plugin has a name.
    /// </summary>
    [Serializable]
    public class PluginNotFoundException : Exception
    {
        #region Fields

        /// <summary>
        /// Specifies the key of the default message.
        /// </summary>
        private const string DefaultMessage = "PluginNotFoundException.DefaultMessage";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginNotFoundException"/> class.
        /// </summary>
        /// <param name="name">The name of the plugin.</param>
        public PluginNotFoundException(string name)
            : base(Internals.Strings[DefaultMessage, name])
        {
        }

        #endregion
    }
}
