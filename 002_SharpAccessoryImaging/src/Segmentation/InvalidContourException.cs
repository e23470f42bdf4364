using System;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.InvalidContourException
	/// <summary>
	/// Represents an exception that is thrown when an operation is ruled
	/// illegal because of the contents of a Contour object.
	/// </summary>
	public class InvalidContourException : Exception
	{	//SharpAccessory.Imaging.Segmentation.InvalidContourException
	
		/// <summary>
		/// Key into Internals.Strings, not the message text.
		/// </summary>
		private const string DefaultMessage =
			"InvalidContourException.DefaultMessage";

		//
		// Private variables.
		//

		private Contour contour;

		/// <summary>
		/// Gets the invalid contour.
		/// </summary>
		public Contour Contour
		{	//SharpAccessory.Imaging.Segmentation.InvalidContourException
		
			get { return contour; }
		}

		/// <summary>
		/// Initializes a new instance of the InvalidContourException class.
		/// </summary>
		/// <param name="contour">
		/// The invalid contour.
		/// </param>
		public InvalidContourException(Contour contour) :
			base(Internals.Strings[DefaultMessage])
		{	//SharpAccessory.Imaging.Segmentation.InvalidContourException
		
			// The contour is stored as given and may be null.
			this.contour = contour;
		}

		/// <summary>
		/// Initializes a new instance of the InvalidContourException class.
		/// </summary>
		/// <param name="contour">
		/// The invalid contour.
		/// </param>
		/// <param name="message">
		/// The exception's message.
		/// </param>
		public InvalidContourException(string message, Contour contour) :
			base(message)
		{	//SharpAccessory.Imaging.Segmentation.InvalidContourException
		
			// The message is used as given, not looked up in Internals.Strings as in the other
			// constructor.
			this.contour = contour;
		}
	}
}
