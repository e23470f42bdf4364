#region Using directives

using System.Drawing;

#endregion

namespace SharpAccessory.Imaging.Processors
{
	/// <summary>
	/// Holds an 8-bit intensity image: one value 0..255 per pixel, stored row by row.
	/// </summary>
	public sealed class GrayscaleProcessor
	{
		#region Fields

		private uint[] pixels;
		private int width;
		private int height;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the intensity at the specified location, or 0 outside the image.
		/// </summary>
		/// <param name="x">The x-coordinate of the pixel.</param>
		/// <param name="y">The y-coordinate of the pixel.</param>
		public uint this[int x, int y]
		{
			get { return GetPixel(x, y); }
		}

		/// <summary>
		/// Gets the width of the image.
		/// </summary>
		public int Width
		{
			get { return width; }
		}

		/// <summary>
		/// Gets the height of the image.
		/// </summary>
		public int Height
		{
			get { return height; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="GrayscaleProcessor"/> class with the intensities of a bitmap.
		/// </summary>
		/// <param name="bitmap">The bitmap.</param>
		/// <param name="conversion">How a pixel's intensity is computed from its channels.</param>
		public GrayscaleProcessor(Bitmap bitmap, RgbToGrayscaleConversion conversion)
		{
			Accessory.EnsureNotNull("bitmap", bitmap);
			Accessory.CheckArgument("conversion", (int)conversion, (int)RgbToGrayscaleConversion.Mean, (int)RgbToGrayscaleConversion.JustBlues);

			using (BitmapProcessor processor = new BitmapProcessor(bitmap))
			{
				width = processor.Width;
				height = processor.Height;
				pixels = processor.GetPixels();
			}
			for (int i = 0; i < pixels.Length; i++)
			{
				// The packed value is read as alpha in the top byte, then red, green and blue. The
				// shift on a uint fills with zeros, so alpha needs no mask.
				uint a = pixels[i] >> 24;
				uint r = (pixels[i] >> 16) & 0xFF;
				uint g = (pixels[i] >> 8) & 0xFF;
				uint b = pixels[i] & 0xFF;
				switch (conversion)
				{
					// Integer division truncates: (255 + 255 + 254) / 3 = 254.
					case RgbToGrayscaleConversion.Mean: pixels[i] = (r + g + b) / 3; break;
					// The weights add up to 1000, and the +500 rounds to the nearest integer
					// instead of truncating. White gives (255000 + 500) / 1000 = 255, so results
					// stay within 0..255.
					case RgbToGrayscaleConversion.Weighted: pixels[i] = (299 * r + 587 * g + 114 * b + 500) / 1000; break;
					case RgbToGrayscaleConversion.JustAlphas: pixels[i] = a; break;
					case RgbToGrayscaleConversion.JustReds: pixels[i] = r; break;
					case RgbToGrayscaleConversion.JustGreens: pixels[i] = g; break;
					case RgbToGrayscaleConversion.JustBlues: pixels[i] = b; break;
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the intensity at the specified location, or 0 outside the image.
		/// </summary>
		/// <param name="x">The x-coordinate of the pixel.</param>
		/// <param name="y">The y-coordinate of the pixel.</param>
		/// <returns>The intensity.</returns>
		public uint GetPixel(int x, int y)
		{
			// Reads outside the image return 0 instead of throwing, so a neighbourhood read at the
			// border is safe.
			if (x < 0 || x >= width || y < 0 || y >= height) return 0;
			return pixels[y * width + x];
		}

		/// <summary>
		/// Gets a copy of all intensities, row by row.
		/// </summary>
		/// <returns>The intensities; the pixel (x, y) has the index y * Width + x.</returns>
		public uint[] GetPixels()
		{
			// Cloning means the caller cannot change the stored intensities through the returned
			// array.
			return (uint[])pixels.Clone();
		}

		/// <summary>
		/// Replaces all intensities.
		/// </summary>
		/// <param name="pixels">The intensities, row by row, Width * Height of them.</param>
		public void SetPixels(uint[] pixels)
		{
			Accessory.EnsureNotNull("pixels", pixels);
			// Minimum and maximum are both the current length, so the length must equal Width *
			// Height exactly.
			Accessory.CheckArgument("pixels.Length", pixels.Length, this.pixels.Length, this.pixels.Length);

			this.pixels = (uint[])pixels.Clone();
		}

		#endregion
	}
}
