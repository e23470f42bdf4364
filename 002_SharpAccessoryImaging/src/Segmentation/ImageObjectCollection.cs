using System;
using System.Collections.Generic;

using SharpAccessory.Collections;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.ImageObjectCollection
	/// <summary>
	/// Represents a collection of image objects.
	/// </summary>
	public sealed class ImageObjectCollection : ReadOnlyCollection<ImageObject>
	{	//SharpAccessory.Imaging.Segmentation.ImageObjectCollection
	
		/// <summary>
		/// Holds the same objects as the base list, keyed by id, so lookups are by id rather than
		/// by reference.
		/// </summary>
		private Dictionary<uint, ImageObject> dictionary;

		//
		// Constructors.
		//

		/// <summary>
		/// Initializes a new instance of the ImageObjectCollection class.
		/// </summary>
		/// <param name="objects">
		/// The image objects in this collection.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException"/>
		/// <exception cref="T:System.ArgumentException"/>
		public ImageObjectCollection(ImageObject[] objects) : base(objects, true)
		{	//SharpAccessory.Imaging.Segmentation.ImageObjectCollection
			
			// A null element in objects throws NullReferenceException when its Id is read.
			this.dictionary = new Dictionary<uint, ImageObject>(objects.Length);
			ImageObject imageObject;
			for (int i = 0; i < objects.Length; i++)
			{	//SharpAccessory.Imaging.Segmentation.ImageObjectCollection
			
				imageObject = objects[i];
				// Ids must be unique within a collection. A duplicate throws DuplicateKeyException
				// carrying the id as text, instead of the ArgumentException from Dictionary.Add.
				if (dictionary.ContainsKey(imageObject.Id))
				{	//SharpAccessory.Imaging.Segmentation.ImageObjectCollection
				
					throw new DuplicateKeyException(
						imageObject.Id.ToString());
				}
				dictionary.Add(imageObject.Id, imageObject);
			}
		}

		/// <summary>
		/// Gets whether the specified image object is in this collection.
		/// </summary>
		/// <param name="imageObject">
		/// The image object to test for.
		/// </param>
		/// <returns>
		/// True if the image object is in this collection, false otherwise.
		/// </returns>
		public override bool Contains(ImageObject imageObject)
		{	//SharpAccessory.Imaging.Segmentation.ImageObjectCollection
		
			if (imageObject == null) return false;
			// Matches by id only, so a different instance with the same id counts as contained.
			return dictionary.ContainsKey(imageObject.Id);
		}

		/// <summary>
		/// Gets whether an image object with the specified id is in this collection.
		/// </summary>
		/// <param name="id">
		/// The image object's id to test for.
		/// </param>
		/// <returns>
		/// True if an image object with the specified id is in this collection,
		/// false otherwise.
		/// </returns>
		public bool Contains(uint id)
		{	//SharpAccessory.Imaging.Segmentation.ImageObjectCollection
		
			return dictionary.ContainsKey(id);
		}

		//
		// Methods for getting the image object from this collection that
		// corresponds to some criterion.
		//

		/// <summary>
		/// Gets the image object with the specified id. This method will issue an
		/// ObjectNotFoundException if a object with such an id doesn't exist.
		/// </summary>
		/// <param name="id">
		/// The required object's id.
		/// </param>
		/// <returns>
		/// The image object with the specified id.
		/// </returns>
		/// <exception cref="T:SharpAccessory.Imaging.Segmentation.ObjectNotFoundException"/>
		public ImageObject GetObjectById(uint id)
		{	//SharpAccessory.Imaging.Segmentation.ImageObjectCollection
		
			// The explicit check turns a missing id into ObjectNotFoundException rather than
			// KeyNotFoundException.
			if (!Contains(id))
			{	//SharpAccessory.Imaging.Segmentation.ImageObjectCollection
			
				throw new ObjectNotFoundException(id);
			}
			return dictionary[id];
		}
	}
}
