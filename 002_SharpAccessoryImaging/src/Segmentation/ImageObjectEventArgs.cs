using System;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.ImageObjectEventArgs
	/// <summary>
	/// Provides the object that rose the event as additional information.
	/// </summary>
	public class ImageObjectEventArgs : EventArgs
	{	//SharpAccessory.Imaging.Segmentation.ImageObjectEventArgs
	
		//
		// Private variables.
		//

		private ImageObject imageObject;

		//
		// Public properties.
		//

		/// <summary>
		/// Gets the object that rose the event, or null if the event
		/// was rose by a layer or something else.
		/// </summary>
		public ImageObject ImageObject
		{	//SharpAccessory.Imaging.Segmentation.ImageObjectEventArgs
		
			// Null when the event came from something other than a single object.
			get { return imageObject; }
		}

		//
		// Constructors.
		//

		/// <summary>
		/// Initializes a new instance of the ImageObjectEventArgs class.
		/// </summary>
		/// <param name="imageObject">
		/// The object that rose this event.
		/// </param>
		public ImageObjectEventArgs(ImageObject imageObject)
		{	//SharpAccessory.Imaging.Segmentation.ImageObjectEventArgs
		
			// No null check, because null is a valid value here.
			this.imageObject = imageObject;
		}
	}
}
