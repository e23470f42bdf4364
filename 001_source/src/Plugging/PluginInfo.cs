namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Represents a loaded plugin with its full name.
    /// </summary>
    internal sealed class PluginInfo
    {
        #region Fields

        /// <summary>
        /// Stores the plugin.
        /// </summary>
        private Plugin plugin;

        /// <summary>
        /// Stores the full name.
        /// </summary>
        private string name;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the plugin.
        /// </summary>
        public Plugin Plugin
        {
            get
            {
                return plugin;
            }
        }

        /// <summary>
        /// Gets the full name of the plugin's type.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginInfo"/> class.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="name">The full name of the plugin's type.</param>
        public PluginInfo(Plugin plugin, string name)
        {
            // Stored as given. Nothing here checks that either is non-null or that the name
            // matches the plugin's type.
            this.plugin = plugin;
            this.name = name;
        }

        #endregion
    }
}
