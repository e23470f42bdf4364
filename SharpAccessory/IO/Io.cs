using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace SharpAccessory.IO
{
    /// <summary>
    /// Provides file name and buffer helpers.
    /// </summary>
    public static class Io
    {
        #region Fields

        /// <summary>
        /// Specifies the placeholder of the program folder.
        /// </summary>
        private const string STARTUP_PATH = "%Application.StartupPath%";

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the special folder names of a path, such as <c>%Application.StartupPath%</c>, by the folders.
        /// </summary>
        /// <param name="path">The path; an empty path or null is returned as it is.</param>
        /// <returns>The path with the folders.</returns>
        public static string ReplaceSpecialFolderNames(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            return path.Replace(STARTUP_PATH, Application.StartupPath);
        }

        /// <summary>
        /// Gets the name of a file without its folder and extension.
        /// </summary>
        /// <param name="filename">The path of the file.</param>
        /// <returns>The name of the file.</returns>
        public static string GetNameFromFilename(string filename)
        {
            return Path.GetFileNameWithoutExtension(filename);
        }

        /// <summary>
        /// Compresses a buffer.
        /// </summary>
        /// <param name="data">The buffer to compress.</param>
        /// <returns>The compressed buffer.</returns>
        public static byte[] Compress(byte[] data)
        {
            Accessory.EnsureNotNull("data", data);
            MemoryStream result = new MemoryStream();
            using (GZipStream stream = new GZipStream(result, CompressionMode.Compress))
            {
                stream.Write(data, 0, data.Length);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Decompresses a buffer made by <see cref="Compress"/>.
        /// </summary>
        /// <param name="data">The buffer to decompress.</param>
        /// <returns>The original buffer.</returns>
        public static byte[] Decompress(byte[] data)
        {
            Accessory.EnsureNotNull("data", data);
            MemoryStream result = new MemoryStream();
            using (GZipStream stream = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                stream.CopyTo(result);
            }
            return result.ToArray();
        }

        #endregion
    }
}
