/*
 * Holds the client program's settings (window bounds and state, language, image and icon paths,
 * plugin folder and a list of per-plugin settings) and converts them to and from an XML document.
 * Loading runs FromFile, FromBuffer, FromStream and then FromXmlDoc, which starts from the
 * defaults and lets ParseXml and ReadContent10 overwrite each field and append the plugins. Saving
 * runs SaveToFile into SaveToBuffer, which writes the element and attribute names that the readers
 * look up. Any failure in XmlDocument.Load or during parsing is rethrown as a plain exception
 * carrying the localized corrupt-file message.
 */
using SharpAccessory.Collections;
using SharpAccessory.Globalization;
using SharpAccessory.IO;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace SharpAccessory.GenericBusinessClient.Configuration
{
    public sealed class ProgramConfiguration : XmlFileBase
    {
        /// <summary>
        /// Serves twice in SaveToBuffer: as the XML declaration's version and as the root's Version
        /// attribute. It is also the only value that GetIsWellKnownVersion accepts, so changing it
        /// changes all three together.
        /// </summary>
        private const string WRITING_FILE_VERSION = "1.0";
        /// <summary>
        /// Key looked up in Internals.Strings to get the localized message of every load or parse
        /// failure.
        /// </summary>
        private const string FileCorrupt = "ProgramConfiguration.FileCorrupt";

        private FormWindowState windowState;
        private string backgroundImage;
        private Rectangle windowBounds;
        private string pluginFolder;
        private string bannerImage;
        private Language language;
        private string icon;

        private PluginConfigurationCollection plugins;

        /// <summary>
        /// Set only by ParseXml; a default-constructed or copied instance keeps false.
        /// </summary>
        private bool isWellKnownVersion;

        public string BackgroundImage
        {
            get
            {
                return this.backgroundImage;
            }
            set
            {
                this.backgroundImage = value;
            }
        }

        public string BannerImage
        {
            get
            {
                return this.bannerImage;
            }
            set
            {
                this.bannerImage = value;
            }
        }

        public string Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                this.icon = value;
            }
        }

        public Language Language
        {
            get
            {
                return this.language;
            }
            set
            {
                this.language = value;
            }
        }

        public string PluginFolder
        {
            get
            {
                return this.pluginFolder;
            }
            set
            {
                this.pluginFolder = value;
            }
        }

        public Rectangle WindowBounds
        {
            get
            {
                return this.windowBounds;
            }
            set
            {
                this.windowBounds = value;
            }
        }

        public FormWindowState WindowState
        {
            get
            {
                return this.windowState;
            }
            set
            {
                this.windowState = value;
            }
        }

        /// <summary>
        /// Has no setter, so callers add and remove plugins in place on the returned collection.
        /// </summary>
        public PluginConfigurationCollection Plugins
        {
            get
            {
                return this.plugins;
            }
        }

        public bool IsWellKnownVersion
        {
            get
            {
                return this.isWellKnownVersion;
            }
        }

        /// <summary>
        /// Doubles as the name of the root element that SaveToBuffer writes and ParseXml selects.
        /// </summary>
        public static string FormatName
        {
            get
            {
                return "GenericBusinessClient.Configuration";
            }
        }

        public static string FileExtension
        {
            get
            {
                return ".gbcc";
            }
        }

        /// <summary>
        /// The plugin folder default is stored as this literal placeholder text and is not expanded
        /// here.
        /// </summary>
        public ProgramConfiguration()
        {
            this.windowBounds = new Rectangle(0, 0, 1024, 768);
            this.pluginFolder = "%Application.StartupPath%";
            this.windowState = FormWindowState.Maximized;
            this.language = Language.English;
            this.backgroundImage = "";
            this.bannerImage = "";
            this.icon = "";

            this.plugins = new PluginConfigurationCollection();
        }

        /// <summary>
        /// Makes a deep copy: each plugin goes through the PluginConfiguration copy constructor, so
        /// the two instances share no plugin objects. isWellKnownVersion is not copied and stays
        /// false.
        /// </summary>
        public ProgramConfiguration(ProgramConfiguration c)
        {
            Accessory.EnsureNotNull("c", c);

            this.backgroundImage = c.backgroundImage;
            this.pluginFolder = c.pluginFolder;
            this.windowBounds = c.windowBounds;
            this.bannerImage = c.bannerImage;
            this.windowState = c.WindowState;
            this.language = c.language;
            this.icon = c.icon;

            this.plugins = new PluginConfigurationCollection();
            for (int i = 0; i < c.plugins.Count; i++)
                this.plugins.Add(new PluginConfiguration(c.plugins[i]));
        }

        /// <summary>
        /// Builds a new instance on every access, so changes to one result never reach another.
        /// </summary>
        public static ProgramConfiguration Default
        {
            get
            {
                return new ProgramConfiguration();
            }
        }

        /// <summary>
        /// Exceptions from File.ReadAllBytes, such as a missing file, occur before any wrapping and
        /// reach the caller unchanged.
        /// </summary>
        public static ProgramConfiguration FromFile(string filename)
        {
            return ProgramConfiguration.FromBuffer(File.ReadAllBytes(filename));
        }
        /// <summary>
        /// The finally block closes the memory stream even when parsing throws.
        /// </summary>
        public static ProgramConfiguration FromBuffer(byte[] buffer)
        {
            ProgramConfiguration result;
            MemoryStream stream = new MemoryStream(buffer);
            try
            {
                result = ProgramConfiguration.FromStream(stream);
            }
            finally
            {
                stream.Close();
                stream.Dispose();
            }
            return result;
        }
        public static ProgramConfiguration FromStream(Stream s)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the file refers
            // to.
            document.XmlResolver = null;

            try
            {
                document.Load(s);
            }
            catch (System.Exception)
            {
                throw new System.Exception(Internals.Strings[ProgramConfiguration.FileCorrupt]);
            }

            return ProgramConfiguration.FromXmlDoc(document);
        }
        public static ProgramConfiguration FromXmlDoc(XmlDocument document)
        {
            // Parsing fills a default instance, so its plugin collection starts empty before
            // ReadContent10 appends to it.
            ProgramConfiguration config = ProgramConfiguration.Default;

            // Missing nodes, bad numbers, unknown enum names or bad booleans all end here and
            // become the same corrupt-file exception, with no inner exception attached.
            try
            {
                ProgramConfiguration.ParseXml(document, config);
            }
            catch (System.Exception)
            {
                throw new System.Exception(Internals.Strings[ProgramConfiguration.FileCorrupt]);
            }

            return config;
        }

        public void SaveToFile(string filename)
        {
            File.WriteAllBytes(filename, this.SaveToBuffer());
        }
        /// <summary>
        /// Builds the document in memory and returns its bytes; the declaration passes an empty
        /// encoding and standalone "yes".
        /// </summary>
        public byte[] SaveToBuffer()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration(ProgramConfiguration.WRITING_FILE_VERSION, "", "yes"));

            XmlNode root = XmlFileBase.CreateNode(ProgramConfiguration.FormatName, doc);
            XmlFileBase.CreateAttribute("Version", ProgramConfiguration.WRITING_FILE_VERSION, doc, root);
            XmlFileBase.CreateNode("WindowState", ProgramConfiguration.WindowStateToString(this.windowState), doc, root);
            XmlFileBase.CreateNode("Language", ProgramConfiguration.LanguageToString(this.language), doc, root);
            XmlFileBase.CreateNode("BackgroundImage", this.backgroundImage, doc, root);
            XmlFileBase.CreateNode("PluginFolder", this.pluginFolder, doc, root);

            // Calls the instance overload below, which writes the rectangle as four attributes
            // rather than as text.
            this.CreateNode("WindowBounds", this.windowBounds, doc, root);
            XmlFileBase.CreateNode("BannerImage", this.bannerImage, doc, root);
            XmlFileBase.CreateNode("Icon", this.icon, doc, root);
            // Each plugin becomes a Plugin child of the root, which is where
            // ReadPluginConfigurations searches for them.
            this.CreateNodes(this.plugins, doc, root);

            MemoryStream stream = new MemoryStream();
            doc.Save(stream);
            byte[] buffer = stream.ToArray();
            stream.Close();
            stream.Dispose();

            return buffer;
        }

        private static void ParseXml(XmlDocument document, ProgramConfiguration destination)
        {
            // Selects the root by FormatName.
            XmlNode root = document.SelectSingleNode(ProgramConfiguration.FormatName);
            string version = XmlFileBase.ReadAttribute("Version", root);

            // Only records whether the version matched; content is read with the 1.0 reader
            // whatever the version says.
            destination.isWellKnownVersion = ProgramConfiguration.GetIsWellKnownVersion(version);

            ProgramConfiguration.ReadContent10(root, destination);
        }
        private static void ReadContent10(XmlNode root, ProgramConfiguration destination)
        {
            destination.windowState = ProgramConfiguration.StringToWindowState(XmlFileBase.ReadNode("WindowState", root));
            destination.language = ProgramConfiguration.StringToLanguage(XmlFileBase.ReadNode("Language", root));
            destination.backgroundImage = XmlFileBase.ReadNode("BackgroundImage", root);
            destination.windowBounds = ProgramConfiguration.ReadRectangle("WindowBounds", root);
            destination.pluginFolder = XmlFileBase.ReadNode("PluginFolder", root);
            destination.bannerImage = XmlFileBase.ReadNode("BannerImage", root);
            destination.icon = XmlFileBase.ReadNode("Icon", root);

            destination.plugins.AddRange(ProgramConfiguration.ReadPluginConfigurations(root));
        }

        /// <summary>
        /// Reads four integer attributes of the named child; for example X="0" Y="0" Width="1024"
        /// Height="768" gives Rectangle(0, 0, 1024, 768). int.Parse throws on any non-numeric
        /// value.
        /// </summary>
        private static Rectangle ReadRectangle(string name, XmlNode parent)
        {
            parent = parent.SelectSingleNode(name);

            return new Rectangle(int.Parse(XmlFileBase.ReadAttribute("X", parent)),
                                 int.Parse(XmlFileBase.ReadAttribute("Y", parent)),
                                 int.Parse(XmlFileBase.ReadAttribute("Width", parent)),
                                 int.Parse(XmlFileBase.ReadAttribute("Height", parent)));
        }
        /// <summary>
        /// Returns one configuration per Plugin child, in document order, or an empty array when
        /// there are none.
        /// </summary>
        private static PluginConfiguration[] ReadPluginConfigurations(XmlNode parent)
        {
            List<PluginConfiguration> res = new List<PluginConfiguration>();
            
            XmlNodeList nodes = parent.SelectNodes("Plugin");
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode currentNode = nodes[i];
                PluginConfiguration config = new PluginConfiguration(XmlFileBase.ReadAttribute("Name", currentNode));
                // bool.Parse accepts "True" and "False" in any case, which matches what
                // bool.ToString writes in CreateNodes.
                config.Enabled = bool.Parse(XmlFileBase.ReadNode("Enabled", currentNode));

                // SelectSingleNode returns null when ManagedConfiguration is missing, and
                // SelectNodes on null then throws, so each Plugin element must carry that child
                // even when it is empty.
                XmlNodeList entryNodes = currentNode.SelectSingleNode("ManagedConfiguration").SelectNodes("Entry");
                for (int j = 0; j < entryNodes.Count; j++)
                {
                    XmlNode entryNode = entryNodes[j];

                    KeyValuePair kvp = KeyValuePair.Empty;
                    kvp.Value = XmlFileBase.ReadAttribute("Value", entryNode);
                    kvp.Key = XmlFileBase.ReadAttribute("Key", entryNode);

                    config.ManagedConfiguration.Add(kvp);
                }
                
                res.Add(config);
            }

            return res.ToArray();
        }

        private static string LanguageToString(Language language)
        {
            return language.ToString();
        }
        /// <summary>
        /// Enum.Parse is case-sensitive here and accepts the names that LanguageToString writes,
        /// and numeric strings too.
        /// </summary>
        private static Language StringToLanguage(string s)
        {
            return (Language)System.Enum.Parse(typeof(Language), s);
        }

        private static string WindowStateToString(FormWindowState windowState)
        {
            return windowState.ToString();
        }
        /// <summary>
        /// For example "Maximized", as written by WindowStateToString, parses back to
        /// FormWindowState.Maximized.
        /// </summary>
        private static FormWindowState StringToWindowState(string s)
        {
            return (FormWindowState)System.Enum.Parse(typeof(FormWindowState), s);
        }

        /// <summary>
        /// Exact ordinal comparison, so "1.0" gives true while "1.00", "1" or a null version give
        /// false.
        /// </summary>
        private static bool GetIsWellKnownVersion(string version)
        {
            if (version == ProgramConfiguration.WRITING_FILE_VERSION)
                return true;

            return false;
        }

        private void CreateNode(string name, Rectangle r, XmlDocument document, XmlNode parent)
        {
            XmlNode node = XmlFileBase.CreateNode(name, document, parent);
            XmlFileBase.CreateAttribute("X", r.X.ToString(), document, node);
            XmlFileBase.CreateAttribute("Y", r.Y.ToString(), document, node);
            XmlFileBase.CreateAttribute("Width", r.Width.ToString(), document, node);
            XmlFileBase.CreateAttribute("Height", r.Height.ToString(), document, node);
        }
        /// <summary>
        /// Writes ManagedConfiguration for every plugin, even one with no entries, because the
        /// reader requires the element to be present.
        /// </summary>
        private void CreateNodes(PluginConfigurationCollection plugins, XmlDocument document, XmlNode parent)
        {
            for (int i = 0; i < plugins.Count; i++)
            {
                PluginConfiguration current = plugins[i];

                XmlNode node = XmlFileBase.CreateNode("Plugin", document, parent);
                XmlFileBase.CreateAttribute("Name", current.Name, document, node);
                XmlFileBase.CreateNode("Enabled", current.Enabled.ToString(), document, node);

                XmlNode managedConfiguration = XmlFileBase.CreateNode("ManagedConfiguration", document, node);
                for (int j = 0; j < current.ManagedConfiguration.Count; j++)
                {
                    KeyValuePair kvp = current.ManagedConfiguration[j];

                    XmlNode entryNode = XmlFileBase.CreateNode("Entry", document, managedConfiguration);
                    XmlFileBase.CreateAttribute("Key", kvp.Key, document, entryNode);
                    XmlFileBase.CreateAttribute("Value", kvp.Value, document, entryNode);
                }
            }
        }
    }

    /// <summary>
    /// Settings of a single plugin: its name, fixed at construction, an enabled flag and an ordered
    /// list of key/value entries.
    /// </summary>
    public sealed class PluginConfiguration
    {
        private KeyValueCollection managedConfiguration;
        private bool enabled;
        private string name;

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }
        public KeyValueCollection ManagedConfiguration
        {
            get
            {
                return this.managedConfiguration;
            }
        }
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public PluginConfiguration(string name)
        {
            this.name = name;
            // New plugin configurations start enabled with no entries.
            this.enabled = true;
            this.managedConfiguration = new KeyValueCollection();
        }
        /// <summary>
        /// Copies the entries into a new KeyValueCollection, so adding or removing entries in one
        /// instance does not affect the other.
        /// </summary>
        public PluginConfiguration(PluginConfiguration c)
        {
            Accessory.EnsureNotNull("c", c);

            this.enabled = c.enabled;
            this.name = c.name;

            this.managedConfiguration = new KeyValueCollection();
            this.managedConfiguration.AddRange(c.managedConfiguration.ToArray());
        }
    }
}
