/*
 * Reads and writes training samples as XML: a root element with a Version attribute, Class
 * elements with name and hex ARGB color, and Sample elements with id, class name and nested
 * Feature name/value pairs. Loading runs FromFile, FromBuffer, FromStream and FromXmlDoc, which
 * fills a fresh instance through ParseXml and ReadContent10; a failure while loading or parsing
 * the XML becomes one generic Exception carrying the file-corrupt message. SaveToBuffer builds the
 * document, and numbers always use a period as decimal separator so files do not depend on the
 * current culture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Drawing;
using SharpAccessory.IO;


namespace SharpAccessory.Imaging.Classification
{
	public sealed class LearningSampleFile : XmlFileBase
	{
		/// <summary>
		/// Also passed as the XML declaration version, which XmlDocument accepts only as 1.0, so
		/// changing this value for a new format would make CreateXmlDeclaration throw.
		/// </summary>
		private const string WRITING_FILE_VERSION = "1.0";
		/// <summary>
		/// Key for the message of the exception thrown whenever a document cannot be loaded or
		/// parsed.
		/// </summary>
		private const string FileCorrupt = "LearningSampleFile.FileCorrupt";
		//---------------------------------------------------------------------
		private LearningSampleCollection samples;
		/// <summary>
		/// False after loading a file whose Version attribute differs from WRITING_FILE_VERSION;
		/// such files are still read with the 1.0 layout.
		/// </summary>
		private bool isWellKnownVersion;
		//---------------------------------------------------------------------
		public LearningSampleCollection Samples { get { return samples; } }
		public bool IsWellKnownVersion { get { return isWellKnownVersion; } }
		public static string FormatName { get { return "LearningSamples"; } }
		public static string FileExtension { get { return ".xml"; } }
		//---------------------------------------------------------------------
		public LearningSampleFile()
		{
			samples = new LearningSampleCollection();
			isWellKnownVersion = true;
		}
		//---------------------------------------------------------------------
		public static LearningSampleFile Empty { get { return new LearningSampleFile(); } }
		//---------------------------------------------------------------------
		public static LearningSampleFile FromFile(string filename)
		{
			return FromBuffer(File.ReadAllBytes(filename));
		}
		//---------------------------------------------------------------------
		public static LearningSampleFile FromBuffer(byte[] buffer)
		{
			MemoryStream s = new MemoryStream(buffer);
			LearningSampleFile lsf;
			try
			{
				lsf = LearningSampleFile.FromStream(s);
			}
			finally
			{
				// Runs in finally, so the stream is closed even when parsing throws.
				s.Close();
				s.Dispose();
			}
			return lsf;
		}
		//---------------------------------------------------------------------
		public static LearningSampleFile FromStream(Stream s)
		{
			XmlDocument document = new XmlDocument();
			// With no resolver, loading does not fetch external DTDs or entities that the document
			// references.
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
			return LearningSampleFile.FromXmlDoc(document);
		}
		//---------------------------------------------------------------------
		public static LearningSampleFile FromXmlDoc(XmlDocument document)
		{
			LearningSampleFile lsf = LearningSampleFile.Empty;
			try
			{
				ParseXml(document, lsf);
			}
			catch (Exception)
			{
				throw new Exception(Internals.Strings[FileCorrupt]);
			}
			return lsf;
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
			XmlNode pfNode = CreateNode(LearningSampleFile.FormatName, doc);
			CreateAttribute("Version", WRITING_FILE_VERSION, doc, pfNode);

			NumberFormatInfo nif = new NumberFormatInfo();
			nif.NumberDecimalSeparator = ".";

			// Each distinct Class object is written once so its color is kept; samples below refer
			// to it by name only.
			foreach (Class cls in samples.FindContainedClasses())
			{
				XmlNode clsNode = CreateNode("Class", doc, pfNode);
				CreateAttribute("Name", cls.Name, doc, clsNode);
				CreateAttribute("Color", ColorToString(cls.Color), doc, clsNode);
			}

			LearningSample sample;
			XmlNode sampleNode;
			XmlNode featureNode;
			Feature feature;

			for (int i = 0; i < samples.Count; i++)
			{
				sample = samples[i];
				sampleNode = CreateNode("Sample", doc, pfNode);
				CreateAttribute("Id", sample.Id.ToString(), doc, sampleNode);
				CreateAttribute("Class", sample.Class.Name, doc, sampleNode);

				for (int j = 0; j < sample.Features.Count; j++)
				{
					feature = sample.Features[j];
					featureNode = CreateNode("Feature", doc, sampleNode);
					CreateAttribute("Name", feature.Name, doc, featureNode);
					// With nif, 2.5 is written as 2.5 even when the current culture uses a comma.
					CreateAttribute("Value", feature.Value.ToString(nif), doc, featureNode);
				}
			}

			MemoryStream s = new MemoryStream();
			doc.Save(s);
			byte[] buffer = s.ToArray();
			s.Close();
			s.Dispose();
			return buffer;
		}
		//---------------------------------------------------------------------
		private static void ParseXml(XmlDocument document, LearningSampleFile destination)
		{
			string version;
			XmlNode pfNode = document.SelectSingleNode(LearningSampleFile.FormatName);

			version = ReadAttribute("Version", pfNode);
			destination.isWellKnownVersion = GetIsWellKnownVersion(version);

			// Content is always read with the 1.0 layout; the version only decides
			// IsWellKnownVersion.
			ReadContent10(pfNode, destination);
		}
		//---------------------------------------------------------------------
		private static void ReadContent10(XmlNode root, LearningSampleFile destination)
		{
			List<Class> classes = new List<Class>();
			Class cls;
			NumberFormatInfo nif = new NumberFormatInfo();
			nif.NumberDecimalSeparator = ".";

			// All Class elements are read before any sample, so their position in the file does
			// not matter.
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

			XmlNodeList sampleNodes = root.SelectNodes("Sample");
			XmlNode sampleNode;
			XmlNodeList featureNodes;
			XmlNode featureNode;
			double v;
			string n;
			LearningSample lsd;
			uint id;


			for (int i = 0; i < sampleNodes.Count; i++)
			{
				sampleNode = sampleNodes[i];

				// uint.Parse rejects a negative or non-numeric id, which also ends as the
				// file-corrupt error.
				id = uint.Parse(ReadAttribute("Id", sampleNode));
				// A sample naming a class with no Class element gets a new black class, which
				// later samples with that name then share.
				cls = FindCreateClass(ReadAttribute("Class", sampleNode), classes);
				// Starts empty and takes features one by one; a repeated feature name within one
				// sample throws DuplicateKeyException, which surfaces as the file-corrupt error.
				lsd = new LearningSample(id, cls, new Feature[0]);
				featureNodes = sampleNode.SelectNodes("Feature");

				for (int j = 0; j < featureNodes.Count; j++)
				{
					featureNode = featureNodes[j];
					n = ReadAttribute("Name", featureNode);
					v = double.Parse(ReadAttribute("Value", featureNode), nif);
					lsd.Features.Add(new Feature(n, v));
				}

				destination.samples.Add(lsd);
			}
		}
		//---------------------------------------------------------------------
		private static Class FindCreateClass(string name, List<Class> classes)
		{
			Class cls;

			for (int i = 0; i < classes.Count; i++)
			{
				cls = classes[i];
				// Names are compared with ordinal equality, and among duplicate Class elements the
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
			// -65536 and the color round-trips.
			return Color.FromArgb(int.Parse(s, NumberStyles.HexNumber));
		}
		//---------------------------------------------------------------------
		private static bool GetIsWellKnownVersion(string version)
		{
			if (version == LearningSampleFile.WRITING_FILE_VERSION) return true;
			else return false;
		}
		//---------------------------------------------------------------------
	}
}
