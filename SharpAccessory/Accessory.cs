using System;
using System.Drawing;
using System.IO;
using System.Reflection;

using SharpAccessory.Globalization;

namespace SharpAccessory
{
    /// <summary>
    /// Represents the settings shared by all parts of a program and common argument guards.
    /// </summary>
    public static class Accessory
    {
        #region Fields

        /// <summary>
        /// Stores the program icon.
        /// </summary>
        private static Icon icon;

        /// <summary>
        /// Stores the program title.
        /// </summary>
        private static string title = "";

        /// <summary>
        /// Stores the user-interface language.
        /// </summary>
        private static Language language = Language.English;

        /// <summary>
        /// Stores the language changed event.
        /// </summary>
        private static EventHandler languageChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the program icon.
        /// </summary>
        public static Icon Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
            }
        }

        /// <summary>
        /// Gets or sets the program title.
        /// </summary>
        public static string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        /// <summary>
        /// Gets or sets the user-interface language; a change raises <see cref="LanguageChanged"/>.
        /// </summary>
        public static Language Language
        {
            get
            {
                return language;
            }
            set
            {
                if (language == value)
                {
                    return;
                }
                language = value;
                if (languageChanged != null)
                {
                    languageChanged(null, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs if the user-interface language has been changed.
        /// </summary>
        public static event EventHandler LanguageChanged
        {
            add
            {
                languageChanged += value;
            }
            remove
            {
                languageChanged -= value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ensures that an argument is not a null reference.
        /// </summary>
        /// <param name="name">The name of the argument.</param>
        /// <param name="value">The value of the argument.</param>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        public static void EnsureNotNull(string name, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// Ensures that an argument lies within an inclusive range.
        /// </summary>
        /// <param name="name">The name of the argument.</param>
        /// <param name="value">The value of the argument.</param>
        /// <param name="min">The smallest allowed value.</param>
        /// <param name="max">The largest allowed value.</param>
        /// <exception cref="ArgumentRangeException"><paramref name="value"/> lies outside the range.</exception>
        public static void CheckArgument(string name, int value, int min, int max)
        {
            if (value < min || value > max)
            {
                throw new ArgumentRangeException(name, value, min, max);
            }
        }

        /// <summary>
        /// Ensures that an argument lies within an inclusive range.
        /// </summary>
        /// <param name="name">The name of the argument.</param>
        /// <param name="value">The value of the argument.</param>
        /// <param name="min">The smallest allowed value.</param>
        /// <param name="max">The largest allowed value.</param>
        /// <exception cref="ArgumentRangeException"><paramref name="value"/> lies outside the range.</exception>
        public static void CheckArgument(string name, double value, double min, double max)
        {
            if (!(value >= min && value <= max))
            {
                throw new ArgumentRangeException(name, value, min, max);
            }
        }

        /// <summary>
        /// Resolves the assemblies that cannot be found otherwise from the specified folder.
        /// </summary>
        /// <param name="path">A string that specifies the folder.</param>
        public static void RedirectAssemblyBinding(string path)
        {
            EnsureNotNull("path", path);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string name = Path.Combine(path, new AssemblyName(e.Name).Name);
                foreach (string filename in new[] { name + ".dll", name + ".exe" })
                {
                    if (File.Exists(filename))
                    {
                        return Assembly.LoadFrom(filename);
                    }
                }
                return null;
            };
        }

        #endregion
    }
}
