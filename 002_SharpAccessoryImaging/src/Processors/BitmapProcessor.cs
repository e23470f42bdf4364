#region Using directives

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

#endregion

namespace SharpAccessory.Imaging.Processors
{
	/// <summary>
	/// Gives fast access to the pixels of a bitmap as 32-bit 0xAARRGGBB values. The pixels are read
	/// when the processor is created; changes are written back to the bitmap when it is disposed.
	/// </summary>
	public sealed class BitmapProcessor : IDisposable
	{
		#region Fields

		private Bitmap bitmap;
		private uint[] pixels;
		private int width;
		private int height;
		private bool changed;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the pixel at the specified location; outside the bitmap it reads 0 and ignores writes.
		/// </summary>
		/// <param name="x">The x-coordinate of the pixel.</param>
		/// <param name="y">The y-coordinate of the pixel.</param>
		public uint this[int x, int y]
		{
			get { return GetPixel(x, y); }
			set
			{
				// Writes outside the bitmap are silently dropped, matching GetPixel returning 0
				// there.
				if (x < 0 || x >= width || y < 0 || y >= height) return;
				pixels[y * width + x] = value;
				changed = true;
			}
		}

		/// <summary>
		/// Gets the width of the bitmap.
		/// </summary>
		public int Width
		{
			get { return width; }
		}

		/// <summary>
		/// Gets the height of the bitmap.
		/// </summary>
		public int Height
		{
			get { return height; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BitmapProcessor"/> class.
		/// </summary>
		/// <param name="bitmap">The bitmap to work on.</param>
		public BitmapProcessor(Bitmap bitmap)
		{
			Accessory.EnsureNotNull("bitmap", bitmap);

			this.bitmap = bitmap;
			width = bitmap.Width;
			height = bitmap.Height;
			pixels = new uint[width * height];

			// Format32bppArgb makes every pixel read as 4 bytes of 0xAARRGGBB, whatever the
			// bitmap's own format is.
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int[] row = new int[width];
			for (int y = 0; y < height; y++)
			{
				// The copy goes row by row because Stride can include padding or be negative.
				// Scan0 + y * Stride finds each row either way.
				Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, width);
				// BlockCopy counts bytes, hence the factor of 4. The int bits carry over unchanged
				// into uint.
				Buffer.BlockCopy(row, 0, pixels, y * width * 4, width * 4);
			}
			bitmap.UnlockBits(data);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the pixel at the specified location, or 0 outside the bitmap.
		/// </summary>
		/// <param name="x">The x-coordinate of the pixel.</param>
		/// <param name="y">The y-coordinate of the pixel.</param>
		/// <returns>The pixel as 0xAARRGGBB.</returns>
		public uint GetPixel(int x, int y)
		{
			if (x < 0 || x >= width || y < 0 || y >= height) return 0;
			return pixels[y * width + x];
		}

		/// <summary>
		/// Gets a copy of all pixels, row by row.
		/// </summary>
		/// <returns>The pixels; the pixel (x, y) has the index y * Width + x.</returns>
		public uint[] GetPixels()
		{
			// Changes to the returned array reach the processor only through SetPixels.
			return (uint[])pixels.Clone();
		}

		/// <summary>
		/// Replaces all pixels.
		/// </summary>
		/// <param name="pixels">The pixels, row by row, Width * Height of them.</param>
		public void SetPixels(uint[] pixels)
		{
			Accessory.EnsureNotNull("pixels", pixels);
			// The length must be exactly Width * Height.
			Accessory.CheckArgument("pixels.Length", pixels.Length, this.pixels.Length, this.pixels.Length);

			// A copy is kept, so later changes to the caller's array have no effect.
			this.pixels = (uint[])pixels.Clone();
			changed = true;
		}

		/// <summary>
		/// Writes the changed pixels back to the bitmap.
		/// </summary>
		public void Dispose()
		{
			// If nothing was written, the bitmap is left untouched. The bitmap itself is never
			// disposed here; the caller owns it.
			if (!changed) return;

			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			int[] row = new int[width];
			for (int y = 0; y < height; y++)
			{
				Buffer.BlockCopy(pixels, y * width * 4, row, 0, width * 4);
				Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, width);
			}
			bitmap.UnlockBits(data);
			// A second Dispose does nothing until pixels change again.
			changed = false;
		}

		#endregion
	}
}
