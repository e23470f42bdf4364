using System;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.Map
	/// <summary>
	/// Represents an object of ids.
	/// </summary>
	public sealed class Map : IMap, ICloneable, IDisposable
	{	//SharpAccessory.Imaging.Segmentation.Map
	
		//
		// Resource strings.
		//

		private const string ReadOnlyError = "Map.ReadOnlyError";

		//
		// Private variables.
		//

		private uint[,] ids;
		/// <summary>
		/// Seal only ever moves this from false to true, and nothing sets it back.
		/// </summary>
		private bool readOnly;
		/// <summary>
		/// Width and height are fixed at construction and stay readable after Dispose, even though
		/// ids is then null.
		/// </summary>
		private int height;
		private int width;
		private bool isDisposed;

		//
		// Public properties.
		//

		/// <summary>
		/// Gets or sets the id at the specified position. Positions outside
		/// of this Map read as 0 and are ignored when setting.
		/// </summary>
		public uint this[int x, int y]
		{	//SharpAccessory.Imaging.Segmentation.Map
		
			get { return GetId(x, y); }
			set { SetId(x, y, value); }
		}

		/// <summary>
		/// Gets the width, in pixels, of this Map.
		/// </summary>
		public int Width
		{	//SharpAccessory.Imaging.Segmentation.Map
		
			get { return width; }
		}

		/// <summary>
		/// Gets the height, in pixels, of this Map.
		/// </summary>
		public int Height
		{	//SharpAccessory.Imaging.Segmentation.Map
		
			get { return height; }
		}

		/// <summary>
		/// Gets whether this Map is in read-only state.
		/// </summary>
		public bool ReadOnly
		{	//SharpAccessory.Imaging.Segmentation.Map
		
			get { return readOnly; }
		}

		/// <summary>
		/// Gets whether this Map has been disposed by calling Dispose().
		/// </summary>
		public bool IsDisposed
		{	//SharpAccessory.Imaging.Segmentation.Map
		
			get { return isDisposed; }
		}

		//
		// Constructors.
		//

		/// <summary>
		/// Initializes a new Map.
		/// </summary>
		public Map(uint[,] ids) : this(ids, false) {	}

		/// <summary>
		/// Initializes a new Map.
		/// </summary>
		/// <param name="ids">
		/// The 2-dimensional object id. Dimensions are as follow:
		/// 0 - Width dimension.
		/// 1 - Height dimension.
		/// </param>
		/// <param name="readOnly">
		/// Whether this Map should be editable (always returns the same result
		/// on Clone()).
		/// </param>
		/// <exception cref="T:System.ArgumentNullException"/>
		public Map(uint[,] ids, bool readOnly)
		{	//SharpAccessory.Imaging.Segmentation.Map
		
			Accessory.EnsureNotNull("ids", ids);
			this.readOnly = readOnly;
			// The array is not copied. Later writes to the caller's array show through this Map,
			// even while it is read-only.
			this.ids = ids;
			// The array is indexed [x, y], so dimension 1 is the height and dimension 0 the width.
			this.height = ids.GetLength(1);
			this.width = ids.GetLength(0);
		}
		
		/// <summary>
		/// Initializes a new Map.
		/// </summary>
		/// <param name="map">
		/// The map whose ids to clone.
		/// </param>
		/// <param name="readOnly">
		/// Whether this Map should be editable (always returns the same result
		/// on Clone()).
		/// </param>
		/// <exception cref="T:System.ArgumentNullException"/>
		/// <exception cref="T:System.ObjectDisposedException"/>
		public Map(Map map, bool readOnly)
		{	//SharpAccessory.Imaging.Segmentation.Map
		
			Accessory.EnsureNotNull("map", map);
			if (map.isDisposed) throw new ObjectDisposedException("map");

			this.readOnly = readOnly;
			this.height = map.height;
			this.width = map.width;
			// Cloning a uint[,] copies the values, so this Map does not share storage with the
			// source.
			this.ids = (uint[,])map.ids.Clone();
		}

		/// <summary>
		/// Initializes a new Map.
		/// </summary>
		/// <param name="map">
		/// The map to clone.
		/// </param>
		/// <param name="readOnly">
		/// Whether this Map should be editable (always returns the same result
		/// on Clone()).
		/// </param>
		/// <exception cref="T:System.ArgumentNullException"/>
		public Map(IMap map, bool readOnly)
		{	//SharpAccessory.Imaging.Segmentation.Map
		
			Accessory.EnsureNotNull("map", map);

			this.readOnly = readOnly;
			this.height = map.Height;
			this.width = map.Width;
			
			// The copy goes through the IMap indexer, so it works for any IMap implementation and
			// does not share its storage.
			this.ids = new uint[width, height];
			
			for (int y = 0; y < height; y++)
			{	//SharpAccessory.Imaging.Segmentation.Map
			
				for (int x = 0; x < width; x++)
				{	//SharpAccessory.Imaging.Segmentation.Map

					ids[x, y] = map[x, y];
				}
			}
		}

		/// <summary>
		/// Initializes a new, empty Map instance.
		/// </summary>
		/// <param name="height">
		/// The height, in pixels, of this map.
		/// </param>
		/// <param name="width">
		/// The width, in pixels, of this map.
		/// </param>
		/// <exception cref="T:SharpAccessory.ArgumentRangeException"/>
		public Map(int width, int height)
		{	//SharpAccessory.Imaging.Segmentation.Map
		
			// Zero is allowed. A 0 x 0 map is valid, and every read from it returns 0.
			Accessory.CheckArgument("height", height, 0, Int32.MaxValue);
			Accessory.CheckArgument("width", width, 0, Int32.MaxValue);

			this.height = height;
			this.width = width;
			this.ids = new uint[width, height];
			this.readOnly = false;
		}

		#region IMap Members

		public uint GetId(int x, int y)
		{	//SharpAccessory.Imaging.Segmentation.Map

			if (isDisposed) throw new ObjectDisposedException("Map");

			// Reads outside the map return 0, the same value as background, so callers walking
			// neighbours need no bounds check.
			if (x < 0 || x >= width || y < 0 || y >= height) return 0;
			return ids[x,y];
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Creates an identic copy of this map. The copy may or may no be affiliated
		/// with this map. Use this method to avoid messing around with sanity-checking.
		/// </summary>
		/// <returns>
		/// An identic copy of this map.
		/// </returns>
		/// <exception cref="T:System.ObjectDisposedException"/>
		public object Clone()
		{	//SharpAccessory.Imaging.Segmentation.Map

			if (isDisposed) throw new ObjectDisposedException("Map");

			// Map(uint[,], bool) does not copy, so the clone shares this map's array. Writes
			// through an editable clone appear here too. Map(Map, bool) gives an independent copy.
			return new Map(ids, readOnly);
		}

		#endregion

		/// <summary>
		/// Turns this Map into the read-only state. Once applied, this method is
		/// irreversible.
		/// </summary>
		public void Seal()
		{	//SharpAccessory.Imaging.Segmentation.Map
		
			readOnly = true;
		}

		/// <summary>
		/// Releases the ids of this Map.
		/// </summary>
		public void Dispose()
		{	//SharpAccessory.Imaging.Segmentation.Map

			// Repeated calls do nothing.
			if (isDisposed) return;

			isDisposed = true;
			// After this, GetId, SetId and Clone throw ObjectDisposedException.
			ids = null;
		}

		/// <summary>
		/// Ensures that this Map is not in read-only state.
		/// </summary>
		private void EnsureEditPermission()
		{	//SharpAccessory.Imaging.Segmentation.Map
		
			if (!readOnly) return;
			throw new InvalidOperationException(Internals.Strings[ReadOnlyError]);
		}

		//
		// Public methods.
		//

		/// <summary>
		/// Sets the id at the specified position. Positions outside of this Map
		/// are ignored.
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="id">The id to set.</param>
		public void SetId(int x, int y, uint id)
		{	//SharpAccessory.Imaging.Segmentation.Map

			// The disposed check comes first, then the read-only check, then the bounds check. So
			// a read-only map throws even for an out-of-range write that would otherwise be
			// ignored.
			if (isDisposed) throw new ObjectDisposedException("Map");

			EnsureEditPermission();

			if (x < 0 || x >= width || y < 0 || y >= height) return;

			this.ids[x, y] = id;
		}
	}
}
