using System;
using System.Drawing;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents a two-dimensional id or labelling map. The µMap is
	/// a subset of a normal IMap. It uses the same data but lets you
	/// access a smaller region.
	/// </summary>
	public sealed class µMap : IMap, ICloneable, IDisposable
	{
		private Int32 width;
		private Int32 height;
		private Rectangle bounds;
		private Point offset;
		private IMap map;
		private Boolean isDisposed;

		/// <summary>
		/// Gets or sets the ID at the specified coordinates.
		/// </summary>
		/// <param name="x">The X coordinate.</param>
		/// <param name="y">The Y coordinate.</param>
		/// <value>The ID at the specified coordinates.</value>
		public UInt32 this[Int32 x, Int32 y]
		{
			get { return GetId(x, y); }
			set { SetId(x, y, value); }
		}

		/// <summary>
		/// Gets the width boundary of this µMap.
		/// </summary>
		/// <value>The width boundary of this µMap.</value>
		public Int32 Width
		{
			get { return width; }
		}

		/// <summary>
		/// Gets the height boundary of this µMap.
		/// </summary>
		/// <value>The height boundary of this µMap.</value>
		public Int32 Height
		{
			get { return height; }
		}

		/// <summary>
		/// Gets this µMap's bounds.
		/// </summary>
		/// <value>The bounds of this µMap.</value>
		public Rectangle Bounds
		{
			get { return bounds; }
		}

		/// <summary>
		/// Gets the underlying map.
		/// </summary>
		/// <value>The underlying map.</value>
		public IMap Map
		{
			get { return map; }
		}

		/// <summary>
		/// Gets a value indicating whether this µMap can be modified.
		/// </summary>
		/// <value><c>true</c> if this µMap cannot be modified; otherwise, <c>false</c>.</value>
		public Boolean ReadOnly
		{
			get { return map.ReadOnly; }
		}

		/// <summary>
		/// Gets a value indicating whether this µMap has been disposed.
		/// </summary>
		/// <value><c>true</c> if this instance is disposed; otherwise, <c>false</c>.</value>
		public Boolean IsDisposed
		{
			get { return isDisposed; }
		}

		/// <summary>
		/// Initializes a new instance of the µMap class.
		/// </summary>
		/// <param name="width">The width of the parent image.</param>
		/// <param name="height">The height of the parent image.</param>
		/// <param name="bounds">A rectangle representing the µMap bounds (region) within the parent image.</param>
		public µMap(Int32 width, Int32 height, Rectangle bounds)
		{
			Accessory.CheckArgument("bounds.Height", bounds.Height, 0, Int32.MaxValue);
			Accessory.CheckArgument("bounds.Width", bounds.Width, 0, Int32.MaxValue);

			this.bounds = bounds;
			this.height = height;
			this.width = width;

			// This form allocates its own map of the bounds size, while Width and Height report
			// the parent size.
			this.map = new Map(bounds.Width, bounds.Height);
			// The offset is negated, so callers use parent coordinates. With bounds (10,20,5,5),
			// this[12,21] reads the private map at (2,1).
			this.offset.X = -bounds.X;
			this.offset.Y = -bounds.Y;
		}

		/// <summary>
		/// Initializes a new instance of the µMap class.
		/// </summary>
		/// <param name="map">An existing map to wrap µMap around.</param>
		/// <param name="bounds">A rectangle representing the µMap bounds (region) within the parent image.</param>
		/// <remarks>
		/// Modifications to this µMap will also modify the parent map
		/// if it is not a read-only map.
		/// </remarks>
		public µMap(IMap map, Rectangle bounds)
		{
			Accessory.EnsureNotNull("map", map);
			Accessory.CheckArgument("bounds.Height", bounds.Height, 0, Int32.MaxValue);
			Accessory.CheckArgument("bounds.Width", bounds.Width, 0, Int32.MaxValue);

			// This form shares the given map, and callers use local coordinates. With bounds
			// (10,20,5,5), this[2,1] reads map[12,21]. Width and Height are the size of the
			// bounds.
			this.height = bounds.Height;
			this.width = bounds.Width;
			this.bounds = bounds;
			this.map = map;
			this.offset.X = bounds.X;
			this.offset.Y = bounds.Y;
		}

		/// <summary>
		/// Initializes a new instance of the µMap class.
		/// </summary>
		/// <param name="map">The map.</param>
		public µMap(µMap map)
		{
			Accessory.EnsureNotNull("map", map);

			// A disposed source has no map left to clone, so it is rejected.
			if (map.isDisposed)
			{
				throw new ObjectDisposedException("map");
			}

			this.bounds = map.bounds;
			this.height = map.height;
			this.offset = map.offset;
			this.width = map.width;
			this.map = (IMap)map.map.Clone();
		}

		/// <summary>
		/// Gets the ID of the region at the specified coordinates.
		/// </summary>
		/// <param name="x">The X coordinate of the specified pixel.</param>
		/// <param name="y">The Y coordinate of the specified pixel.</param>
		/// <returns>The ID of the region at the specified coordinates.</returns>
		public UInt32 GetId(Int32 x, Int32 y)
		{
			if (isDisposed)
			{
				throw new ObjectDisposedException("µMap");
			}

			// There is no bounds check here; coordinates are shifted by the offset and passed on
			// to the underlying map.
			return this.map[x + this.offset.X, y + this.offset.Y];
		}

		/// <summary>
		/// Sets the ID of the region at the specified coordinates.
		/// </summary>
		/// <param name="x">The X coordinate of the specified pixel.</param>
		/// <param name="y">The Y coordinate of the specified pixel.</param>
		/// <param name="id">The new ID for the region at the specified coordinates.</param>
		public void SetId(Int32 x, Int32 y, UInt32 id)
		{
			if (isDisposed)
			{
				throw new ObjectDisposedException("µMap");
			}

			this.map[x + this.offset.X, y + this.offset.Y] = id;
		}

		/// <summary>
		/// Creates a copy of this µMap.
		/// </summary>
		/// <returns>A copy of this µMap.</returns>
		public Object Clone()
		{
			if (isDisposed)
			{
				throw new ObjectDisposedException("µMap");
			}

			return new µMap(this);
		}

		/// <summary>
		/// Destroys this instance.
		/// </summary>
		public void Dispose()
		{
			// Dispose may be called repeatedly. It drops the reference to the map without
			// disposing that map, and afterwards GetId, SetId and Clone throw
			// ObjectDisposedException.
			if (this.isDisposed)
			{ return; }

			this.isDisposed = true;
			this.map = null;
		}
	}
}
