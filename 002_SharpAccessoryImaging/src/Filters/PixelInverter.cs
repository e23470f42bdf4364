using System;
using SharpAccessory.Imaging.Processors;

namespace SharpAccessory.Imaging.Filters
{
	/// <summary>
	/// This class inverts the colors of each pixel.
	/// </summary>
	///
	/// <threadsafety static="true" instance="false" />
	public sealed class PixelInverter
	{
		/// <summary>
		/// Executes the color inversion process.
		/// </summary>
		///
		/// <param name="processor">
		/// The input image processor.
		/// </param>
		///
		/// <exception cref="ArgumentNullException">
		/// <paramref name="processor" /> is null.
		/// </exception>
		public void Execute(BitmapProcessor processor)
		{
			Accessory.EnsureNotNull("processor", processor);

			uint a;
			uint pixel, r, g, b;
			// GetPixels returns a copy, so the result has to go back through SetPixels.
			uint[] srcPixels = processor.GetPixels();

			for (int i = 0, n = srcPixels.Length; i < n; i++)
			{
				// we need to invert the colors only
				// not the alpha chanel
				pixel = srcPixels[i];
				// Alpha is kept as it is; only the three color channels are inverted.
				a = (pixel & 0xFF000000) >> 24;	// cache to save time

				// to get the values between 0 and 255
				r = (pixel & 0x00FF0000) >> 16;
				g = (pixel & 0x0000FF00) >> 8;
				b = pixel & 0x000000FF;

				// now we need to inverse 'em
				r = 255 - r;
				g = 255 - g;
				b = 255 - b;

				// now we'll put down everything back correctly
				pixel = a << 24 | r << 16 | g << 8 | b;
				srcPixels[i] = pixel;
			}

			// settle the new data
			processor.SetPixels(srcPixels);
		}

		/// <summary>
		/// Executes the color inversion process.
		/// </summary>
		///
		/// <param name="processor">
		/// The input image processor.
		/// </param>
		///
		/// <exception cref="ArgumentNullException">
		/// <paramref name="processor" /> is null.
		/// </exception>
		public void Execute(GrayscaleProcessor processor)
		{
			Accessory.EnsureNotNull("processor", processor);

			uint[] pixels = processor.GetPixels();

			for (int i = 0, n = pixels.Length; i < n; i++)
			{
				// Expects values from 0 to 255; for example 200 becomes 55.
				pixels[i] = 255 - pixels[i];
			}

			processor.SetPixels(pixels);
		}
	}
}
