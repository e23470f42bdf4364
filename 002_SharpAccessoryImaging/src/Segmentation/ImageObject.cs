using System;

using SharpAccessory.Imaging.Classification;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.ImageObject
	/// <summary>
	/// Represents an image object.
	/// </summary>
	public class ImageObject
	{	//SharpAccessory.Imaging.Segmentation.ImageObject
	
		//
		// Resource strings.
		//

		private const string AlreadyAssignedToLayer = "ImageObject.AlreadyAssignedToLayer";
		/// <summary>
		/// Like the key above, each constant here is a lookup key into Internals.Strings, not the
		/// message text itself.
		/// </summary>
		private const string AssignedToWrongLayer = "ImageObject.AssignedToWrongLayer";
		private const string NotAssignedToClass = "ImageObject.NotAssignedToClass";
		private const string NotAssignedToLayer = "ImageObject.NotAssignedToLayer";
		private const string ZeroId = "ImageObject.ZeroId";

		//
		// Private variables.
		//

		private Class cls;
		/// <summary>
		/// Created once in the constructor and never replaced, so Features is never null and
		/// callers change this same collection in place.
		/// </summary>
		private FeatureCollection features;
		/// <summary>
		/// Null until an ObjectLayer claims the object through _AssignLayer; nothing in this class
		/// clears it again.
		/// </summary>
		private ObjectLayer layer;
		/// <summary>
		/// Never null: the constructor rejects null, and the constructors without a contour pass
		/// Contour.Empty.
		/// </summary>
		private Contour contour;
		/// <summary>
		/// Never 0. In ObjectLayer.CreateAbove, id 0 marks map pixels that belong to no object.
		/// </summary>
		private uint id;

		/// <summary>
		/// Gets or sets the class of the image object.
		/// </summary>
		public Class Class
		{	//SharpAccessory.Imaging.Segmentation.ImageObject
		
			get { return cls; }
			set { cls = value; }
		}

		/// <summary>
		/// Gets the object's contour.
		/// </summary>
		public Contour Contour
		{	//SharpAccessory.Imaging.Segmentation.ImageObject
		
			get { return contour; }
		}

		/// <summary>
		/// Gets this features of this image object.
		/// </summary>
		public FeatureCollection Features
		{	//SharpAccessory.Imaging.Segmentation.ImageObject
		
			get { return features; }
		}

		/// <summary>
		/// Gets the object's id.
		/// </summary>
		public uint Id
		{	//SharpAccessory.Imaging.Segmentation.ImageObject
		
			get { return id; }
		}

		/// <summary>
		/// Gets this object's layer.
		/// </summary>
		public ObjectLayer Layer
		{	//SharpAccessory.Imaging.Segmentation.ImageObject
		
			get { return layer; }
		}

		/// <summary>
		/// Initializes a new instance of the image object class.
		/// </summary>
		/// <param name="id">
		/// The object's id.
		/// </param>
		public ImageObject(uint id) : this(id, Contour.Empty, null) {	}

		/// <summary>
		/// Initializes a new instance of the image object class.
		/// </summary>
		/// <param name="id">
		/// The object's id.
		/// </param>
		/// <param name="contour">
		/// The object's contour.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException"/>
		/// <exception cref="T:System.ArgumentException"/>
		public ImageObject(uint id, Contour contour) : this(id, contour, null) { }

		/// <summary>
		/// Initializes a new instance of the image object class.
		/// </summary>
		/// <param name="cls">
		/// The object's classification.
		/// </param>
		/// <param name="id">
		/// The object's id.
		/// </param>
		public ImageObject(uint id, Class cls) : this(id, Contour.Empty, cls) { }

		/// <summary>
		/// Initializes a new instance of the image object class.
		/// </summary>
		/// <param name="id">
		/// The object's id.
		/// </param>
		/// <param name="cls">
		/// The object's classification.
		/// </param>
		/// <param name="contour">
		/// The object's contour.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException"/>
		/// <exception cref="T:System.ArgumentException"/>
		public ImageObject(uint id, Contour contour, Class cls)
		{	//SharpAccessory.Imaging.Segmentation.ImageObject
		
			// The contour is checked before the id, so a null contour with id 0 reports
			// ArgumentNullException.
			Accessory.EnsureNotNull("contour", contour);
			EnsureValidId(id);

			this.contour = contour;
			this.cls = cls;
			this.id = id;
			this.features = new FeatureCollection();
		}

		/// <summary>
		/// Ensures that this object has been assigned a classification.
		/// </summary>
		/// <exception cref="T:System.InvalidOperationException">
		/// This ImageObject has not been assigned to any classification.
		/// </exception>
		public void EnsureAssignedToClass()
		{	//SharpAccessory.Imaging.Segmentation.ImageObject
		
			if (cls == null)
			{	//SharpAccessory.Imaging.Segmentation.ImageObject
			
				throw new InvalidOperationException(Internals.Strings[NotAssignedToClass]);
			}
		}

		/// <summary>
		/// Ensures that this object has been assigned to a layer.
		/// </summary>
		/// <exception cref="T:System.InvalidOperationException">
		/// This ImageObject has not been assigned to any layer.
		/// </exception>
		public void EnsureAssignedToLayer()
		{	//SharpAccessory.Imaging.Segmentation.ImageObject
		
			if (this.layer == null)
			{	//SharpAccessory.Imaging.Segmentation.ImageObject
			
				throw new InvalidOperationException(Internals.Strings[NotAssignedToLayer]);
			}
		}

		/// <summary>
		/// Ensures that this object has been assigned to the specified layer.
		/// </summary>
		/// <param name="layer">
		/// The layer to which this object should be assigned.
		/// </param>
		/// <exception cref="T:System.InvalidOperationException">
		/// This ImageObject has not been assigned to the specified layer.
		/// </exception>
		public void EnsureAssignedToLayer(ObjectLayer layer)
		{	//SharpAccessory.Imaging.Segmentation.ImageObject
		
			// Passing null succeeds only when the object has no layer.
			if (this.layer == layer) return;
			throw new InvalidOperationException(Internals.Strings[
				AssignedToWrongLayer]);
		}

		//
		// Internal methods.
		//

		/// <summary>
		/// Assigned the specified ObjectLayer to this ImageObject.
		/// </summary>
		/// <param name="layer">
		/// The object layer where this object is positioned on.
		/// </param>
		/// <exception cref="T:System.InvalidOperationException">
		/// This ImageObject is already assigned to a layer.
		/// </exception>
		internal void _AssignLayer(ObjectLayer layer)
		{	//SharpAccessory.Imaging.Segmentation.ImageObject
		
			// Any second assignment throws, including one to the layer the object already has.
			EnsureNotAssignedToLayer();
			this.layer = layer;
		}

		//
		// Private methods.
		//

		private void EnsureNotAssignedToLayer()
		{	//SharpAccessory.Imaging.Segmentation.ImageObject

			if (this.layer == null) return;
			throw new InvalidOperationException(Internals.Strings[
				AlreadyAssignedToLayer]);
		}

		private void EnsureValidId(uint id)
		{	//SharpAccessory.Imaging.Segmentation.ImageObject
		
			// Id 0 is reserved for pixels outside every object, so no object may carry it.
			if (id == 0)
			{	//SharpAccessory.Imaging.Segmentation.ImageObject
			
				throw new ArgumentException(Internals.Strings[ZeroId], "id");
			}
		}
	}
}
