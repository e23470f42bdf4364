using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace SharpAccessory.Resources
{
    /// <summary>
    /// Loads the embedded resources that the members of a resource enumeration name.
    /// </summary>
    public sealed class EmbeddedResourceLoader
    {
        #region Fields

        /// <summary>
        /// Stores the assembly that holds the resources.
        /// </summary>
        private Assembly assembly;

        /// <summary>
        /// Stores the manifest resource names by enumeration member.
        /// </summary>
        private Dictionary<string, string> names;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedResourceLoader"/> class.
        /// </summary>
        /// <param name="assembly">The assembly that holds the resources.</param>
        /// <param name="path">The manifest resource path in front of the file names.</param>
        /// <param name="resourceEnum">The enumeration whose members carry an <see cref="EmbeddedResourceAttribute"/>.</param>
        public EmbeddedResourceLoader(Assembly assembly, string path, Type resourceEnum)
        {
            Accessory.EnsureNotNull("assembly", assembly);
            Accessory.EnsureNotNull("resourceEnum", resourceEnum);
            this.assembly = assembly;
            names = new Dictionary<string, string>();
            foreach (FieldInfo field in resourceEnum.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                foreach (EmbeddedResourceAttribute attribute in field.GetCustomAttributes(typeof(EmbeddedResourceAttribute), false))
                {
                    names[field.Name] = $"{path}.{attribute.FileName}";
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads a resource.
        /// </summary>
        /// <param name="resource">The enumeration member of the resource.</param>
        /// <returns>The bytes of the resource.</returns>
        public byte[] Load(Enum resource)
        {
            Accessory.EnsureNotNull("resource", resource);
            using (Stream stream = assembly.GetManifestResourceStream(names[resource.ToString()]))
            {
                MemoryStream buffer = new MemoryStream();
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Loads an icon resource.
        /// </summary>
        /// <param name="resource">The enumeration member of the resource.</param>
        /// <returns>The icon.</returns>
        public Icon LoadAsIcon(Enum resource)
        {
            return new Icon(new MemoryStream(Load(resource)));
        }

        #endregion
    }
}
