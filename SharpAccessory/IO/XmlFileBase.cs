using System.Xml;

namespace SharpAccessory.IO
{
    /// <summary>
    /// Represents the base of the XML file formats, with helpers to write and read nodes and attributes.
    /// </summary>
    public abstract class XmlFileBase
    {
        #region Methods

        /// <summary>
        /// Creates the root element of a document.
        /// </summary>
        /// <param name="name">The name of the element.</param>
        /// <param name="doc">The document.</param>
        /// <returns>The new element.</returns>
        public static XmlNode CreateNode(string name, XmlDocument doc)
        {
            return doc.AppendChild(doc.CreateElement(name));
        }

        /// <summary>
        /// Creates an empty child element.
        /// </summary>
        /// <param name="name">The name of the element.</param>
        /// <param name="doc">The document.</param>
        /// <param name="parent">The parent node.</param>
        /// <returns>The new element.</returns>
        public static XmlNode CreateNode(string name, XmlDocument doc, XmlNode parent)
        {
            return parent.AppendChild(doc.CreateElement(name));
        }

        /// <summary>
        /// Creates a child element that holds a text.
        /// </summary>
        /// <param name="name">The name of the element.</param>
        /// <param name="value">The text of the element.</param>
        /// <param name="doc">The document.</param>
        /// <param name="parent">The parent node.</param>
        /// <returns>The new element.</returns>
        public static XmlNode CreateNode(string name, string value, XmlDocument doc, XmlNode parent)
        {
            XmlNode node = CreateNode(name, doc, parent);
            node.InnerText = value;
            return node;
        }

        /// <summary>
        /// Creates an attribute of an element.
        /// </summary>
        /// <param name="name">The name of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <param name="doc">The document.</param>
        /// <param name="node">The element.</param>
        /// <returns>The new attribute.</returns>
        public static XmlAttribute CreateAttribute(string name, string value, XmlDocument doc, XmlNode node)
        {
            XmlAttribute attribute = doc.CreateAttribute(name);
            attribute.Value = value;
            return node.Attributes.Append(attribute);
        }

        /// <summary>
        /// Reads the text of a child element.
        /// </summary>
        /// <param name="name">The name of the element.</param>
        /// <param name="parent">The parent node.</param>
        /// <returns>The text of the element.</returns>
        public static string ReadNode(string name, XmlNode parent)
        {
            return parent.SelectSingleNode(name).InnerText;
        }

        /// <summary>
        /// Reads the value of an attribute.
        /// </summary>
        /// <param name="name">The name of the attribute.</param>
        /// <param name="node">The element.</param>
        /// <returns>The value of the attribute.</returns>
        public static string ReadAttribute(string name, XmlNode node)
        {
            return node.Attributes[name].Value;
        }

        #endregion
    }
}
