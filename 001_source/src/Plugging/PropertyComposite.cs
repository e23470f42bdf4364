using SharpAccessory.Collections;

namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Represents the properties that the host gives a plugin before it is loaded.
    /// </summary>
    public struct PropertyComposite
    {
        #region Fields

        /// <summary>
        /// Stores the command line arguments.
        /// </summary>
        private StringCollection arguments;

        /// <summary>
        /// Stores the dock areas.
        /// </summary>
        private DockAreas dockAreas;

        /// <summary>
        /// Stores the configuration of the plugin.
        /// </summary>
        private KeyValueCollection configuration;

        #endregion

        #region Properties

        /// <summary>
        /// Gets new, empty properties.
        /// </summary>
        public static PropertyComposite Empty
        {
            get
            {
                // All three properties are null here, so a reader must handle null unless they
                // have been set.
                return new PropertyComposite();
            }
        }

        /// <summary>
        /// Gets or sets the command line arguments of the program.
        /// </summary>
        public StringCollection Arguments
        {
            get
            {
                return arguments;
            }
            set
            {
                arguments = value;
            }
        }

        /// <summary>
        /// Gets or sets the areas at the borders of the program window where plugins dock their controls.
        /// </summary>
        public DockAreas DockAreas
        {
            get
            {
                return dockAreas;
            }
            set
            {
                dockAreas = value;
            }
        }

        /// <summary>
        /// Gets or sets the configuration of the plugin, saved in the program configuration file.
        /// </summary>
        public KeyValueCollection Configuration
        {
            get
            {
                return configuration;
            }
            // This is a struct, so setting a property on a copy leaves the original unchanged. The
            // collections are references, though, so adding to Configuration changes the shared
            // collection.
            set
            {
                configuration = value;
            }
        }

        #endregion
    }
}
