#region Using directives

using System.Reflection;

using SharpAccessory.Globalization;
using SharpAccessory.Imaging.Resources;
using SharpAccessory.Resources;

#endregion

namespace SharpAccessory.Imaging
{
	/// <summary>
	/// Represents internal ressources.
	/// </summary>
	internal static class Internals
	{
		#region Fields

		/// <summary>
		/// Specifies the resource path.
		/// </summary>
		private const string RESOURCE_PATH = "SharpAccessory.Imaging.Resources.InternalResources";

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
			get { return strings; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes all members of the Internals class.
		/// </summary>
		static Internals()
		{
			// The executing assembly is this imaging assembly, which embeds the resources.
			Assembly a = Assembly.GetExecutingAssembly();
			resources = new EmbeddedResourceLoader(a, RESOURCE_PATH, typeof(InternalResource));
			strings = LoadLanguagePack(Accessory.Language);
			// The pack is replaced when the language changes, so callers should read Strings each
			// time instead of caching the pack.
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
			// Only German has its own pack; every other language gets English.
			if (language == Language.German)
			{
				return LanguagePack.FromBuffer(resources.Load(InternalResource.German));
			}
			return LanguagePack.FromBuffer(resources.Load(InternalResource.English));
		}

		#endregion
	}
}
