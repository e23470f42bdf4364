using System;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.ObjectDataComposite<T>
	/// <summary>
	/// Composes an ImageObject with some other data object.
	/// </summary>
	public class ObjectDataComposite<T>
	{	//SharpAccessory.Imaging.Segmentation.ObjectDataComposite<T>
	
		/// <summary>
		/// Neither member is validated, so either may be null or default.
		/// </summary>
		private ImageObject imageObject;
		private T data;

		/// <summary>
		/// Gets or sets the image object.
		/// </summary>
		public virtual ImageObject Object
		{	//SharpAccessory.Imaging.Segmentation.ObjectDataComposite<T>
		
			get { return imageObject; }
			set { imageObject = value; }
		}

		/// <summary>
		/// Gets or sets the composed data.
		/// </summary>
		public virtual T Data
		{	//SharpAccessory.Imaging.Segmentation.ObjectDataComposite<T>
		
			get { return data; }
			set { data = value; }
		}

		/// <summary>
		/// Initializes a new instance of the ObjectDataComposite<T> class.
		/// </summary>
		public ObjectDataComposite() : this(null, default(T)) {	}

		/// <summary>
		/// Initializes a new instance of the ObjectDataComposite<T> class.
		/// </summary>
		/// <param name="imageObject">
		/// The image object.
		/// </param>
		public ObjectDataComposite(ImageObject imageObject) : this(imageObject, default(T)) { }

		/// <summary>
		/// Initializes a new instance of the ObjectDataComposite<T> class.
		/// </summary>
		/// <param name="imageObject">
		/// The image object.
		/// </param>
		/// <param name="data">
		/// The other data.
		/// </param>
		public ObjectDataComposite(ImageObject imageObject, T data)
		{	//SharpAccessory.Imaging.Segmentation.ObjectDataComposite<T>
		
			// Both values are stored as given. A reference-type T is shared, not copied, and the
			// object is not registered with any layer.
			this.imageObject = imageObject;
			this.data = data;
		}
	}
}
