using System.Linq;
using System.Reflection;

using SharpAccessory.Globalization;
using SharpAccessory.GenericBusinessClient.Resources;
using SharpAccessory.Resources;

namespace SharpAccessory.GenericBusinessClient
{
    /// <summary>
    /// Represents internal ressources.
    /// </summary>
    internal static class Internals
    {
        #region Fields

        /// <summary>
        /// Specifies the root namespace of the assembly.
        /// </summary>
        private const string ASSEMBLY_ROOT = "#Accessory.GenericBusinessClient";

        /// <summary>
        /// Specifies the resource path.
        /// </summary>
        private const string RESOURCE_PATH = "Resources.InternalResources";

        /// <summary>
        /// Stores the embedded resource loader.
        /// </summary>
        private static EmbeddedResourceLoader resources;

        /// <summary>
        /// Stores the string language pack.
        /// </summary>
        private static LanguagePack strings;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the string language pack.
        /// </summary>
        internal static LanguagePack Strings
        {
            get
            {
                return strings;
            }
        }

        /// <summary>
        /// Gets the embedded resource loader.
        /// </summary>
        internal static EmbeddedResourceLoader Resources
        {
            get
            {
                return resources;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes all members of the Internals class.
        /// </summary>
        static Internals()
        {
            // Resources are looked up in whichever assembly runs this code, so this class must
            // stay in the assembly that embeds them.
            Assembly a = Assembly.GetExecutingAssembly();
            string path = $"{ASSEMBLY_ROOT}.{RESOURCE_PATH}";
            // This must come before LoadLanguagePack, which reads the Resources property. If these
            // two lines are swapped, that property is still null when the pack loads.
            resources = new EmbeddedResourceLoader(a, path, typeof(InternalResource));
            strings = LoadLanguagePack(Accessory.Language);
            // Every language change loads a whole new pack and replaces Strings. Callers that keep
            // the old pack do not see the change. The handler is never removed.
            Accessory.LanguageChanged += (c, e) => { strings = LoadLanguagePack(Accessory.Language); };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads a string language pack from a specified language.
        /// </summary>
        /// <param name="language">A value that specifies the used language.</param>
        /// <returns>A language pack instance.</returns>
        private static LanguagePack LoadLanguagePack(Language language)
        {
            byte[] buffer;
            // Only German has its own pack. Every other language uses the English one.
            if (language == Language.German)
            {
                buffer = Resources.Load(InternalResource.German);
            }
            else
            {
                buffer = Resources.Load(InternalResource.English);
            }
            return LanguagePack.FromBuffer(buffer);
        }

        #endregion
    }
}
