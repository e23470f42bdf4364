/*
 * Reads and writes classification rules as XML: a root element with a Version attribute, Class
 * elements with name and hex ARGB color, and Rule elements holding class name, operator name,
 * feature name, threshold and certitude. Loading runs FromFile, FromBuffer, FromStream and
 * FromXmlDoc, which fills a fresh instance through ParseXml and ReadContent10, and a failure while
 * loading or parsing the XML is replaced by one generic Exception with the file-corrupt message.
 * SaveToBuffer builds the document; numbers use a period as decimal separator whatever the current
 * culture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Drawing;

namespace SharpAccessory.Imaging.Classification
{
	public sealed class RuleFile : SharpAccessory.IO.XmlFileBase
	{
		/// <summary>
		/// Also used as the XML declaration version, which XmlDocument accepts only as 1.0, so this
		/// value cannot change for a new format without breaking CreateXmlDeclaration.
		/// </summary>
		private const string WRITING_FILE_VERSION = "1.0";
		/// <summary>
		/// Key for the message of the exception thrown whenever a document cannot be loaded or
		/// parsed.
		/// </summary>
		private const string FileCorrupt = "RuleFile.FileCorrupt";
		//---------------------------------------------------------------------
		private RuleCollection rules;
		/// <summary>
		/// False after loading a file whose Version attribute is not WRITING_FILE_VERSION; the
		/// content is still read with the 1.0 layout.
		/// </summary>
		private bool isWellKnownVersion;
		//---------------------------------------------------------------------
		public RuleCollection Rules { get { return rules; } }
		public bool IsWellKnownVersion { get { return isWellKnownVersion; } }
		public static string FormatName { get { return "Rules"; } }
		public static string FileExtension { get { return ".xml"; } }
		//---------------------------------------------------------------------
		public RuleFile()
		{
			rules = new RuleCollection();
			isWellKnownVersion = true;
		}
		//---------------------------------------------------------------------
		public static RuleFile Empty { get { return new RuleFile(); } }
		//---------------------------------------------------------------------
		public static RuleFile FromFile(string filename)
		{
			return FromBuffer(File.ReadAllBytes(filename));
		}
		//---------------------------------------------------------------------
		public static RuleFile FromBuffer(byte[] buffer)
		{
			MemoryStream s = new MemoryStream(buffer);
			// Returning from inside try still runs the finally block, so the stream is closed on
			// success and on failure.
			try
			{
				return RuleFile.FromStream(s);
			}
			finally
			{
				s.Close();
				s.Dispose();
			}
		}
		//---------------------------------------------------------------------
		public static RuleFile FromStream(Stream s)
		{
			XmlDocument document = new XmlDocument();
			// With no resolver, loading does not fetch external DTDs or entities referenced by the
			// document.
			document.XmlResolver = null;
			try
			{
				document.Load(s);
			}
			catch (Exception)
			{
				// The original exception is dropped; callers see only the file-corrupt message.
				throw new Exception(Internals.Strings[FileCorrupt]);
			}
			return RuleFile.FromXmlDoc(document);
		}
		//---------------------------------------------------------------------
		public static RuleFile FromXmlDoc(XmlDocument document)
		{
			RuleFile rf = RuleFile.Empty;
			try
			{
				ParseXml(document, rf);
			}
			catch (Exception)
			{
				throw new Exception(Internals.Strings[FileCorrupt]);
			}
			return rf;
		}
		//---------------------------------------------------------------------
		public void SaveToFile(string filename)
		{
			File.WriteAllBytes(filename, SaveToBuffer());
		}
		//---------------------------------------------------------------------
		public byte[] SaveToBuffer()
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateXmlDeclaration(WRITING_FILE_VERSION, "", "yes"));
			XmlNode rfNode = CreateNode(RuleFile.FormatName, doc);
			CreateAttribute("Version", WRITING_FILE_VERSION, doc, rfNode);

			NumberFormatInfo nif = new NumberFormatInfo();
			nif.NumberDecimalSeparator = ".";

			// Class elements are written for the classes the rule collection reports, each with
			// its color; each rule then names its class only.
			foreach (Class cls in rules.FindContainedClasses())
			{
				XmlNode clsNode = CreateNode("Class", doc, rfNode);
				CreateAttribute("Name", cls.Name, doc, clsNode);
				CreateAttribute("Color", ColorToString(cls.Color), doc, clsNode);
			}

			XmlNode ruleNode;

			for (int k = 0; k < rules.Count; k++)
			{
				Rule rule = rules[k];
				ruleNode = CreateNode("Rule", doc, rfNode);
				CreateAttribute("Class", rule.Class.Name, doc, ruleNode);
				// Stored as the enum member name, so renaming an Operator member makes files
				// written before the rename fail to load.
				CreateAttribute("Operator", OperatorToString(rule.Operator), doc, ruleNode);
				CreateAttribute("Feature", rule.Feature, doc, ruleNode);
				// Threshold and certitude use nif, so 0.5 is written as 0.5 under any culture.
				CreateAttribute("Threshold", rule.Threshold.ToString(nif), doc, ruleNode);
				CreateAttribute("Certitude", rule.Certitude.ToString(nif), doc, ruleNode);
			}

			MemoryStream s = new MemoryStream();
			doc.Save(s);
			byte[] buffer = s.ToArray();
			s.Close();
			s.Dispose();
			return buffer;
		}
		//---------------------------------------------------------------------
		private static void ParseXml(XmlDocument document, RuleFile destination)
		{
			string version;
			XmlNode rfNode = document.SelectSingleNode(RuleFile.FormatName);

			version = ReadAttribute("Version", rfNode);
			destination.isWellKnownVersion = GetIsWellKnownVersion(version);

			// Content is always read with the 1.0 layout; the version only sets
			// IsWellKnownVersion.
			ReadContent10(rfNode, destination);
		}
		//---------------------------------------------------------------------
		private static void ReadContent10(XmlNode root, RuleFile destination)
		{
			List<Class> classes = new List<Class>();
			Class cls;
			NumberFormatInfo nif = new NumberFormatInfo();
			nif.NumberDecimalSeparator = ".";

			// All Class elements are read before any rule, so their position in the file does not
			// matter.
			XmlNodeList clsNodes = root.SelectNodes("Class");
			XmlNode clsNode;

			for (int i = 0; i < clsNodes.Count; i++)
			{
				clsNode = clsNodes[i];
				cls = new Class();
				cls.Name = ReadAttribute("Name", clsNode);
				cls.Color = StringToColor(ReadAttribute("Color", clsNode));
				classes.Add(cls);
			}

			XmlNodeList ruleNodes = root.SelectNodes("Rule");
			XmlNode ruleNode;
			double certitude;
			double threshold;
			Operator op;
			string feature;

			for (int i = 0; i < ruleNodes.Count; i++)
			{
				ruleNode = ruleNodes[i];
				// A rule naming a class with no Class element gets a new black class, shared by
				// later rules with that name.
				cls = FindCreateClass(ReadAttribute("Class", ruleNode), classes);
				// A missing or malformed number throws here and is reported as the file-corrupt
				// error.
				certitude = double.Parse(ReadAttribute("Certitude", ruleNode), nif);
				threshold = double.Parse(ReadAttribute("Threshold", ruleNode), nif);
				op = StringToOperator(ReadAttribute("Operator", ruleNode));
				feature = ReadAttribute("Feature", ruleNode);
				destination.rules.Add(new Rule(cls, op, feature, threshold, certitude));
			}
		}
		//---------------------------------------------------------------------
		private static Class FindCreateClass(string name, List<Class> classes)
		{
			Class cls;

			for (int i = 0; i < classes.Count; i++)
			{
				cls = classes[i];
				// Names are compared with ordinal equality; among duplicate Class elements the
				// first one read wins.
				if (cls.Name == name) return cls;
			}

			cls = new Class(name, Color.Black);
			classes.Add(cls);
			return cls;
		}
		//---------------------------------------------------------------------
		private static string ColorToString(Color c)
		{
			// Example: opaque red has ARGB 0xFFFF0000, which ToArgb returns as -65536 and
			// ToString("X") writes as FFFF0000.
			return c.ToArgb().ToString("X");
		}
		//---------------------------------------------------------------------
		private static Color StringToColor(string s)
		{
			// HexNumber parses eight hex digits straight into the int's bits, so FFFF0000 yields
			// -65536 again.
			return Color.FromArgb(int.Parse(s, NumberStyles.HexNumber));
		}
		//---------------------------------------------------------------------
		private static string OperatorToString(Operator op)
		{
			return op.ToString();
		}
		//---------------------------------------------------------------------
		private static Operator StringToOperator(string s)
		{
			// Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name,
			// which ends as the file-corrupt error.
			return (Operator)System.Enum.Parse(typeof(Operator), s);
		}
		//---------------------------------------------------------------------
		private static bool GetIsWellKnownVersion(string version)
		{
			if (version == RuleFile.WRITING_FILE_VERSION) return true;
			else return false;
		}
		//---------------------------------------------------------------------
	}
}
