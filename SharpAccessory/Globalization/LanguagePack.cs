using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SharpAccessory.Globalization
{
    /// <summary>
    /// Represents the localized strings of one language, read from lines of the form <c>Key=Text</c>.
    /// </summary>
    public sealed class LanguagePack
    {
        #region Fields

        /// <summary>
        /// Stores the strings by their keys.
        /// </summary>
        private Dictionary<string, string> strings;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the string with the specified key, or the key itself if the pack does not hold it.
        /// </summary>
        /// <param name="key">The key of the string.</param>
        public string this[string key]
        {
            get
            {
                string value;
                return strings.TryGetValue(key, out value) ? value : key;
            }
        }

        /// <summary>
        /// Gets the string with the specified key, formatted with the specified arguments.
        /// </summary>
        /// <param name="key">The key of the string.</param>
        /// <param name="args">The arguments that replace the placeholders <c>{0}</c>, <c>{1}</c>, ...</param>
        public string this[string key, params object[] args]
        {
            get
            {
                return string.Format(this[key], args);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new, empty instance of the <see cref="LanguagePack"/> class.
        /// </summary>
        private LanguagePack()
        {
            strings = new Dictionary<string, string>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads a language pack from a UTF-8 text buffer; empty lines and lines starting with <c>#</c> are skipped.
        /// </summary>
        /// <param name="buffer">The buffer to read.</param>
        /// <returns>The language pack.</returns>
        public static LanguagePack FromBuffer(byte[] buffer)
        {
            Accessory.EnsureNotNull("buffer", buffer);
            LanguagePack pack = new LanguagePack();
            using (StringReader reader = new StringReader(Encoding.UTF8.GetString(buffer)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int index = line.IndexOf('=');
                    if (line.StartsWith("#") || index < 0)
                    {
                        continue;
                    }
                    pack.strings[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
            return pack;
        }

        #endregion
    }
}
