namespace SharpAccessory.GenericBusinessClient.Plugging
{
    /// <summary>
    /// Represents the homepage of a plugin, shown as a button in the program tool bar.
    /// </summary>
    public struct HomepageInfo
    {
        #region Fields

        /// <summary>
        /// Stores the name.
        /// </summary>
        private string name;

        /// <summary>
        /// Stores the sort index.
        /// </summary>
        private int index;

        /// <summary>
        /// Stores the full name of the plugin.
        /// </summary>
        private string plugin;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a homepage that stands for none.
        /// </summary>
        public static HomepageInfo Empty
        {
            get
            {
                // All fields default: name null, index 0 and plugin null. The null name is what
                // IsEmpty reports as empty.
                return new HomepageInfo();
            }
        }

        /// <summary>
        /// Gets whether this instance stands for no homepage.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Only the name decides emptiness, so a homepage named with the empty string still
                // counts as a homepage.
                return name == null;
            }
        }

        /// <summary>
        /// Gets the name shown in the tool bar.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the index by which the homepages are sorted first.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
        }

        /// <summary>
        /// Gets or sets the full name of the plugin; the host sets it.
        /// </summary>
        public string Plugin
        {
            get
            {
                return plugin;
            }
            set
            {
                // This is a struct, so setting Plugin on a copy (one read from a property or list)
                // leaves the stored value unchanged. The changed copy must be written back.
                plugin = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HomepageInfo"/> structure.
        /// </summary>
        /// <param name="name">The name shown in the tool bar.</param>
        /// <param name="index">The index by which the homepages are sorted first.</param>
        public HomepageInfo(string name, int index)
        {
            Accessory.EnsureNotNull("name", name);
            this.name = name;
            this.index = index;
            // A struct constructor must assign every field; Plugin starts null until the host
            // fills it.
            plugin = null;
        }

        #endregion
    }
}
