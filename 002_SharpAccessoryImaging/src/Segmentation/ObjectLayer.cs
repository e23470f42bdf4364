using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
	/// <summary>
	/// A layer of image objects containing exactly one Map and a collection of
	/// image objects.
	/// </summary>
	public class ObjectLayer
	{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
	
		//
		// Private variables.
		//
		
		private string name;
		/// <summary>
		/// Each object here has this layer assigned. Since an object takes a layer only once, it
		/// cannot also belong to another layer.
		/// </summary>
		private ImageObjectCollection objects;
		/// <summary>
		/// Pixel values are object ids, with 0 for no object. Nothing checks that they match the
		/// ids in objects.
		/// </summary>
		private IMap map;

		private bool renderContourInClassColor;
		
		//
		// Public properties.
		//

		/// <summary>
		/// Gets or sets the name of this object layer.
		/// </summary>
		public string Name
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
		
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Gets the 2-dimension object Map of this layer.
		/// </summary>
		public IMap Map
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
		
			get { return map; }
		}

		/// <summary>
		/// Gets the ImageObjects that are managed by this layer.
		/// </summary>
		public ImageObjectCollection Objects
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
		
			get { return objects; }
		}
        
        /// <summary>
        /// Gets or sets whether the contours of objects in this layer should be
        /// rendered in the color of their classes.
        /// </summary>
		public bool RenderContourInClassColor
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
		
			get { return renderContourInClassColor; }
			set { renderContourInClassColor = value; }
		}
		
		//
		// Constructors
		//

		/// <summary>
		/// Initializes a new instance of the ObjectLayer class.
		/// </summary>
		/// <param name="map">
		/// The layer's object map.
		/// </param>
		/// <param name="objects">
		/// The layer's image objects.
		/// </param>
		public ObjectLayer(IMap map, ImageObject[] objects) : this(map, objects, "") { }
		
		/// <summary>
		/// Initializes a new instance of the ObjectLayer class.
		/// </summary>
		/// <param name="map">
		/// The layer's object map.
		/// </param>
		/// <param name="objects">
		/// The layer's image objects.
		/// </param>
		/// <param name="name">
		/// The layer's name.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException"/>
		/// <exception cref="T:System.ObjectDisposedException"/>
		public ObjectLayer(IMap map, ImageObject[] objects, string name)
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

			Accessory.EnsureNotNull("objects", objects);
			Accessory.EnsureNotNull("map", map);
			
			this.name = name;
			this.map = map;
			// The collection is built before any layer is assigned, so duplicate ids throw before
			// any object is touched. An object already on another layer throws inside the loop,
			// leaving the earlier objects assigned to this layer.
			this.objects = new ImageObjectCollection(objects);

			for (int i = 0; i < objects.Length; i++)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

				objects[i]._AssignLayer(this);
			}
		}
		
		/// <summary>
		/// Initializes or reinitializes a new ObjectLayer.
		/// </summary>
		/// <exception cref="T:System.ArgumentNullException"/>
		/// <exception cref="T:System.ObjectDisposedException"/>
		public void Init(IMap map, ImageObject[] objects)
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

			Accessory.EnsureNotNull("objects", objects);
			Accessory.EnsureNotNull("map", map);
                        
			this.map = map;
			// The name is kept. Passing objects that already belong to any layer, including this
			// one, throws in _AssignLayer below.
			this.objects = new ImageObjectCollection(objects);

			for (int i = 0; i < objects.Length; i++)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

				objects[i]._AssignLayer(this);
			}
		}

		//
		// Methods for creation of derived object layers.
		//

		/// <summary>
		/// Create a new object layer basing on the current one, removing all objects
		/// whose feature values are above/below a certain threshold.
		/// </summary>
		/// <param name="feature">
		/// The feature to test for.
		/// </param>
		/// <param name="min">
		/// The minimum value.
		/// </param>
		/// <param name="max">
		/// The maximum value.
		/// </param>
		/// <param name="negate">
		/// Whether to span the range outside(true) or inside(false) of
		/// the [min,max] interval.
		/// </param>
		/// <returns>
		/// A new ObjectLayer with the objects that lie above/below the threshold
		/// removed.
		/// </returns>
		public ObjectLayer CreateAbove(string feature, double min, double max, bool negate)
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
		
			return CreateAbove(delegate(ImageObject imageObject)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
			
				double val = imageObject.Features[feature].Value;
				// The comparison with negate flips the inclusive range test. With min 2 and max 5,
				// a value of 5 is kept when negate is false and dropped when negate is true.
				return ((val >= min && val <= max) != negate);
			});
		}

		/// <summary>
		/// This is the most generic method for creating derived layers. It requires
		/// a System.Predicate<ImageObject> as argument that defines the conditions under
		/// which an object should be kept in the newly created layer.
		/// </summary>
		/// <param name="predicate">
		/// The predicate to test with.
		/// </param>
		/// <returns>
		/// A new object layer based on this one in which all image objects that
		/// don't satisfy the predicate have been removed.
		/// </returns>
		/// <exception cref="T:System.ArgumentNullException">predicate is null.
		/// </exception>
		public ObjectLayer CreateAbove(Predicate<ImageObject> predicate)
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

			Accessory.EnsureNotNull("predicate", predicate);
			
			int height, width;

			height = map.Height;
			width = map.Width;
			
			// Maps each old id to its id in the new map, where 0 means dropped. The entry 0 to 0
			// keeps background as background, and the + 1 in the capacity makes room for it.
			Dictionary<uint, uint> references = new Dictionary<uint, uint>(this.objects.Count + 1);
			references.Add(0, 0);
			// Every id is present before the parallel loop, so dropped objects map to 0. A pixel
			// id that is not in objects makes the lookup below throw KeyNotFoundException.
			for (int i = 0; i < this.objects.Count; i++) references[this.objects[i].Id] = 0;
			Map newMap = new Map(width, height);
			List<ImageObject> objects = new List<ImageObject>();
			// The body adds to the list under a lock, so the new layer's object order need not
			// follow this layer's.
			Parallel.For(0, this.objects.Count, delegate(int i)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
				ImageObject imageObject = this.objects[i];
				if (predicate(imageObject))
				{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

					// The source object already has a layer and cannot take another, so a fresh
					// object with the same id, contour and class is built.
					ImageObject newObject = new ImageObject(imageObject.Id,
						imageObject.Contour, imageObject.Class);
					newObject.Features.AddRange(imageObject.Features.ToArray());
					lock (references)
						references[imageObject.Id] = imageObject.Id;
					lock (objects)
						objects.Add(newObject);
				}
			});
			for (int y = 0; y < height; y++)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

				for (int x = 0; x < width; x++)
				{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

					// Kept objects keep their ids, and pixels of dropped objects become 0.
					newMap[x, y] = references[map[x, y]];
				}
			}
			// Sealed so that the new layer's map cannot be edited through its Map reference.
			newMap.Seal();
			return new ObjectLayer(newMap, objects.ToArray(), name);
		}

		/// <summary>
		/// Creates an image that contains the map's contours.
		/// </summary>
		/// <returns>
		/// An image that represents the map's contours.
		/// </returns>
		public Bitmap CreateContourImage()
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
		
			// Only contour points are written, each with its object's id as the pixel value. All
			// other pixels stay as the new bitmap starts.
			Bitmap bmp = new Bitmap(map.Width, map.Height,
				PixelFormat.Format32bppArgb);
			BitmapProcessor proc = new BitmapProcessor(bmp);

			uint id;
			Point point;
			
			for (int i = 0; i < objects.Count; i++)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

				id = objects[i].Id;
				for (int j = 0; j < objects[i].Contour.Length; j++)
				{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

					point = objects[i].Contour[j];
					proc[point.X, point.Y] = id;
				}
			}
			proc.Dispose();
			
			return bmp;
		}

		/// <summary>
		/// Creates all learning samples contained in this layer.
		/// </summary>
		/// <returns>
		/// Array containing all learning samples of this layer.
		/// </returns>
		public LearningSample[] CreateLearningSamples()
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
		
			List<LearningSample> samples = new List<LearningSample>();

			ImageObject cell;
			Class cls;
			// Unclassified objects get this placeholder class, created fresh on each call, so no
			// sample has a null class.
			Class noneCls = new Class("<null>", Color.Black);
			for (int i = 0; i < objects.Count; i++)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
			
				cell = objects[i];
				if (cell.Class != null) cls = cell.Class;
				else cls = noneCls;

				samples.Add(new LearningSample(cell.Id, cls, cell.Features.ToArray()));
			}

			return samples.ToArray();
		}

		/// <summary>
		/// Creates an image that contains the map's object ids.
		/// </summary>
		/// <returns>
		/// An image that represents the map's object ids.
		/// </returns>
		public Bitmap CreateMapImage()
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

			Bitmap bmp = new Bitmap(map.Width, map.Height,
									PixelFormat.Format32bppArgb);
			BitmapProcessor proc = new BitmapProcessor(bmp);
			
			int height, width;
			// The bitmap was created at the map's size, so these bounds equal the map's.
			height = proc.Height;
			width = proc.Width;
			for (int y = 0; y < height; y++)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
			
				for (int x = 0; x < width; x++)
				{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
				
					proc[x, y] = map[x, y];
				}
			}
			proc.Dispose();

			return bmp;
		}

		/// <summary>
		/// Gets all classes that are contained in this object layer.
		/// </summary>
		/// <returns>
		/// Array containing all classes of this layer.
		/// </returns>
		public Class[] FindContainedClasses()
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
		
			ImageObject imageObject;

			List<Class> appearing = new List<Class>();
			for (int i = 0; i < objects.Count; i++)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

				imageObject = objects[i];
				// Classes are listed in order of first appearance, with duplicates found by
				// Equals. Null is listed once if any object is unclassified.
				if (!appearing.Contains(imageObject.Class))
				{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
				
					appearing.Add(imageObject.Class);
				}
			}
			return appearing.ToArray();
		}

		/// <summary>
		/// Gets all features that are contained in this layer.
		/// </summary>
		/// <returns>
		/// Array containing all features of this layer.
		/// </returns>
		public string[] FindContainedFeatures()
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
		
			ImageObject cell;
			List<string> appearing = new List<string>(); 
			string feature;
			for (int i=0; i<objects.Count; i++)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

				cell = objects[i];
				for (int j = 0; j < cell.Features.Count; j++)
				{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

					feature = cell.Features[j].Name;
					// Names are listed in order of first appearance, compared as ordinary strings.
					if (!appearing.Contains(feature))
					{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
					
						appearing.Add(feature);
					}
				}
			}
			return appearing.ToArray();
		}

		/// <summary>
		/// Removes the specified feature from all image objects in this layer.
		/// </summary>
		/// <param name="feature">
		/// The feature.
		/// </param>
		public void RemoveFeature(string feature)
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

			for (int i = 0; i < objects.Count; i++)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

				objects[i].Features.Remove(feature);
			}
		}

		/// <summary>
		/// Resets the classification of each object in this layer.
		/// </summary>
		public void ResetClassification()
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
		
			for (int i = 0; i < objects.Count; i++)
			{	//SharpAccessory.Imaging.Segmentation.ObjectLayer

				// Only the objects change. The map and the ids are untouched.
				objects[i].Class = null;
			}
		}

		/// <summary>
		/// Gets a string representation of this ObjectLayer.
		/// </summary>
		/// <returns>
		/// A string that represents this ObjectLayer.
		/// </returns>
		public override string ToString()
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayer
		
			// A null name shows as "<null>", while the two-argument constructor uses "".
			if (this.name == null) return "<null>";
			return name;
		}
	}
}
