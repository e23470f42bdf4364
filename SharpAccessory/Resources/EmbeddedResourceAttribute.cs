using System;

namespace SharpAccessory.Resources
{
    /// <summary>
    /// Names the embedded file of a resource enumeration member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EmbeddedResourceAttribute : Attribute
    {
        #region Fields

        /// <summary>
        /// Stores the file name.
        /// </summary>
        private string fileName;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the file name of the resource.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedResourceAttribute"/> class.
        /// </summary>
        /// <param name="fileName">The file name of the resource.</param>
        public EmbeddedResourceAttribute(string fileName)
        {
            this.fileName = fileName;
        }

        #endregion
    }
}
