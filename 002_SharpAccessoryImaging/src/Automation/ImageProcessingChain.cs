using System;
using System.IO;
using System.Xml;
using SharpAccessory.Collections;
using SharpAccessory.IO;

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// This class encapsulates a list of script files to be
	/// executed in sequence, providing a way of
	/// reading, saving and managing as a single object.
	/// </summary>
	///
	/// <threadsafety static="true" instance="false" />
	public sealed class ImageProcessingChain: XmlFileBase
	{
		#region Constants

		private const string FileCorrupt             = "ImageProcessingChain.FileCorrupt";
		/// <summary>
		/// Written both as the root Version attribute and as the XML declaration's version. Only
		/// this exact value reads back as well-known.
		/// </summary>
		private const string WRITING_FILE_VERSION    = "1.0";

		#endregion
		
		
		#region Fields

		/// <summary>
		/// Value for <see cref="ProcessingSteps" />.
		/// </summary>
		private ImageProcessingStepCollection processingSteps;

		/// <summary>
		/// Value for <see cref="IsWellKnownVersion" />.
		/// </summary>
		private bool isWellKnownVersion;

		#endregion
		
		
		#region Properties

		/// <summary>
		/// Gets a reference to the whole steps list.
		/// </summary>
		public ImageProcessingStepCollection ProcessingSteps
		{
			get { return processingSteps; }
		}


		/// <summary>
		/// Gets whether version is well known or not.
		/// </summary>
		public bool IsWellKnownVersion
		{
			get { return isWellKnownVersion; }
		}

		/// <summary>
		/// Gets the format name.
		/// </summary>
		public static string FormatName
		{
			get { return "ImageProcessingChain"; }
		}

		/// <summary>
		/// Gets the preferred file extension to use.
		/// </summary>
		public static string FileExtension
		{
			get
			{
				return ".xml";
			}
		}

		#endregion


		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageProcessingChain"/> class.
		/// </summary>
		public ImageProcessingChain()
		{
			// A new chain counts as well-known until a parsed file says otherwise.
			isWellKnownVersion = true;
			processingSteps = new ImageProcessingStepCollection();
		}
		
		#endregion


		#region Constructors
		
		/// <summary>
		/// Gets a new, clean instance of a imge processing chain.
		/// </summary>
		public static ImageProcessingChain Empty
		{
			// A new instance on every read, so callers can fill it without sharing state.
			get { return new ImageProcessingChain(); }
		}
		
		#endregion


		#region Methods

		/// <summary>
		/// Reads a image processing chain from a file.
		/// </summary>
		///
		/// <param name="filename">The full path of the file.</param>
		/// <returns>The image processing chain.</returns>
		public static ImageProcessingChain FromFile(string filename)
		{
			// The whole file is read into memory before parsing.
			return FromBuffer(File.ReadAllBytes(filename));
		}

		/// <summary>
		/// Reads a image processing chain from a byte array.
		/// </summary>
		///
		/// <param name="buffer">The raw file contents.</param>
		/// <returns>The image processing chain.</returns>
		public static ImageProcessingChain FromBuffer(byte[] buffer)
		{
			ImageProcessingChain chain;

			MemoryStream stream = new MemoryStream(buffer);
			try
			{
				chain = FromStream(stream);
			}
			finally
			{
				stream.Close();
				stream.Dispose();
			}

			return chain;
		}

		/// <summary>
		/// Reads a image processing chain from a stream.
		/// </summary>
		///
		/// <param name="s">The stream where the file is being extracted from.</param>
		/// <returns>The image processing chain.</returns>
		public static ImageProcessingChain FromStream(Stream s)
		{
			XmlDocument document = new XmlDocument();
			// With no resolver, loading does not fetch external DTDs or entities.
			document.XmlResolver = null;
			try
			{
				document.Load(s);
			}
			catch (Exception)
			{
				// Any load error becomes the same FileCorrupt exception; the original exception is
				// not kept as the inner one.
				throw new Exception(Internals.Strings[FileCorrupt]);
			}

			return FromXmlDoc(document);
		}

		/// <summary>
		/// Reads a image processing chain from a <see cref="XmlDocument" />.
		/// </summary>
		///
		/// <param name="document">The document, in XML format.</param>
		/// <returns>The image processing chain.</returns>
		public static ImageProcessingChain FromXmlDoc(XmlDocument document)
		{
			// Parsed into a fresh chain, so a failure never hands the caller a partly filled one.
			ImageProcessingChain chain = Empty;
			
			try
			{
				ParseXml(document, chain);
			}
			catch (Exception)
			{
				// A missing root element makes SelectSingleNode return null; the later access
				// fails and surfaces here as FileCorrupt.
				throw new Exception(Internals.Strings[FileCorrupt]);
			}
			
			return chain;
		}

		
		/// <summary>
		/// Saves the internal image processing chain
		/// to a file, overwriting it if already exists.
		/// </summary>
		///
		/// <param name="filename">The destiny filename.</param>
		public void SaveToFile(string filename)
		{
			File.WriteAllBytes(filename, SaveToBuffer());
		}

		/// <summary>
		/// Saves the ImageProcessingChain
		/// to a XML formatted memory byte array.
		/// </summary>
		///
		/// <returns>A memory buffer in XML format.</returns>
		public byte[] SaveToBuffer()
		{
			// create document
			XmlDocument document = new XmlDocument();
			// The XML declaration shares the chain's version constant; changing
			// WRITING_FILE_VERSION changes the XML version written too. Encoding is left empty and
			// standalone is "yes".
			document.AppendChild(document.CreateXmlDeclaration(
				WRITING_FILE_VERSION, "", "yes"));


			// create root node
			XmlNode root = CreateNode(FormatName, document);
			CreateAttribute("Version", WRITING_FILE_VERSION, document, root);


			// create image processing steps
			for (int i = 0; i < processingSteps.Count; i++)
			{
				// create processing step
				ImageProcessingStep item = processingSteps[i];

				// These element and attribute names must match those read in ReadContent10, or
				// saved chains no longer load.
				XmlNode step = CreateNode("ProcessingStep", document, root);
				CreateAttribute("Name", item.Name, document, step);
				CreateNode     ("Source", item.Source, document, step);

				for (int w = 0; w < item.Arguments.Count; w++)
				{
					// create argument
					KeyValuePair pair = item.Arguments[w];

					XmlNode argument = CreateNode("Argument", document, step);
					CreateAttribute("Name",  pair.Key,   document, argument);
					CreateAttribute("Value", pair.Value, document, argument);
				}
			}


			// save to buffer
			MemoryStream stream = new MemoryStream();
			document.Save(stream);

			// Copies the contents before the stream is closed.
			byte[] result = stream.ToArray();
			stream.Close();
			stream.Dispose();


			return result;
		}


		/// <summary>
		/// Parses the specified XML document and loads its contents
		/// to an empty instance of <see cref="ImageProcessingChain" />.
		/// </summary>
		///
		/// <param name="document">The file to open, as an XML document.</param>
		/// <param name="destination">The empty instance to load to.</param>
		private static void ParseXml(XmlDocument document, ImageProcessingChain destination)
		{
			// determine the used file version
			XmlNode root = document.SelectSingleNode(FormatName);

			// Files of any version are still read with the 1.0 layout; IsWellKnownVersion only
			// lets callers tell.
			string version = ReadAttribute("Version", root);
			destination.isWellKnownVersion = GetIsWellKnownVersion(version);


			// read well known file formats
			ReadContent10(root, destination);
		}

		/// <summary>
		/// Parses the XML contents as from file version 1.0.
		/// </summary>
		///
		/// <param name="root">The index where to start from.</param>
		/// <param name="destination">The image processing chain to load to.</param>
		private static void ReadContent10(XmlNode root, ImageProcessingChain destination)
		{
			// Steps and their arguments are added in document order, which keeps the order they
			// run in.
			XmlNodeList steps = root.SelectNodes("ProcessingStep");
			for (int i = 0; i < steps.Count; i++)
			{
				// find image processing step node
				XmlNode step = steps[i];
				
				// create an empty processing step
				ImageProcessingStep item = ImageProcessingStep.Empty;
				item.Name = ReadAttribute("Name", step);
				item.Source = ReadNode("Source", step);

				// read arguments
				XmlNodeList arguments = step.SelectNodes("Argument");
				for (int w = 0; w < arguments.Count; w++)
				{
					// find processing node and create an empty pair
					XmlNode argument = arguments[w];
					KeyValuePair pair = KeyValuePair.Empty;

					// load pair values
					pair.Value = ReadAttribute("Value", argument);
					pair.Key   = ReadAttribute("Name",  argument);
					
					// add to collection
					item.Arguments.Add(pair);
				}
				
				
				// add to collection
				destination.processingSteps.Add(item);
			}
		}


		/// <summary>
		/// Gets whether specified version is well known or not.
		/// </summary>
		///
		/// <param name="version">Input version.</param>
		///
		/// <returns>
		/// A boolean value indicating whether version is well known or not.
		/// </returns>
		private static bool GetIsWellKnownVersion(string version)
		{
			// An exact string comparison, so "1.00" or a null version is not well known.
			return version == WRITING_FILE_VERSION;
		}
		#endregion
	}
}
