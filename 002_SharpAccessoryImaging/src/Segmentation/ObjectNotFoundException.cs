using System;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.ObjectNotFoundException
	/// <summary>
	/// Represents an exception that is thrown when an image object
	/// with a specific id could not be found.
	/// </summary>
	public class ObjectNotFoundException : Exception
	{	//SharpAccessory.Imaging.Segmentation.ObjectNotFoundException
	
		/// <summary>
		/// Key into Internals.Strings, not the message text.
		/// </summary>
		private const string DefaultMessage =
			"ObjectNotFoundException.DefaultMessage";

		//
		// Private variables.
		//

		private uint id;

		/// <summary>
		/// Gets the id of the object that could not be found.
		/// </summary>
		public uint Id
		{	//SharpAccessory.Imaging.Segmentation.ObjectNotFoundException
		
			get { return id; }
		}

		/// <summary>
		/// Initializes a new instance of the ObjectNotFoundException class.
		/// </summary>
		/// <param name="id">
		/// The id of the object that could not be found.
		/// </param>
		public ObjectNotFoundException(uint id) :
			base(Internals.Strings[DefaultMessage, id])
		{	//SharpAccessory.Imaging.Segmentation.ObjectNotFoundException
		
			// The id is passed to the message lookup above and is also kept for callers.
			this.id = id;
		}

		/// <summary>
		/// Initializes a new instance of the ObjectNotFoundException class.
		/// </summary>
		/// <param name="id">
		/// The id of the object that could not be found.
		/// </param>
		/// <param name="message">
		/// The exception's message.
		/// </param>
		public ObjectNotFoundException(string message, uint id) :
			base(message)
		{	//SharpAccessory.Imaging.Segmentation.ObjectNotFoundException
		
			// The message is used as given, not looked up in Internals.Strings. The id is still
			// stored.
			this.id = id;
		}
	}
}
