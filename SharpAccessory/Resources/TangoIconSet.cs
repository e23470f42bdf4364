using System.Drawing;
using System.IO;
using System.Reflection;

namespace SharpAccessory.Resources
{
    /// <summary>
    /// Provides the icons of the Tango icon set.
    /// </summary>
    public static class TangoIconSet
    {
        #region Fields

        /// <summary>
        /// Specifies the resource path.
        /// </summary>
        private const string RESOURCE_PATH = "SharpAccessory.Resources.TangoIcons";

        /// <summary>
        /// Stores the embedded resource loader.
        /// </summary>
        private static EmbeddedResourceLoader resources =
            new EmbeddedResourceLoader(Assembly.GetExecutingAssembly(), RESOURCE_PATH, typeof(TangoIcon));

        #endregion

        #region Methods

        /// <summary>
        /// Loads an icon.
        /// </summary>
        /// <param name="icon">The icon to load.</param>
        /// <returns>A new image of the icon.</returns>
        public static Image LoadIcon(TangoIcon icon)
        {
            return Image.FromStream(new MemoryStream(resources.Load(icon)));
        }

        #endregion
    }
}
