using System;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Filters
{
	/// <summary>
	/// This class implements the Sobel convolution matrix for edge detection.
	/// </summary>
	///
	/// <threadsafety static="true" instance="false" />
	public sealed class SobelEdgeDetector
	{
		///
		/// <summary>
		/// Executes the edge detection process.
		/// </summary>
		///
		/// <param name="processor">
		/// The mutator for the input template (also the output).
		/// </param>
		///
		/// <exception cref="ArgumentException">
		/// <paramref name="processor" /> is null.
		/// </exception>
		///
		public void Execute(GrayscaleProcessor processor)
		{
			Accessory.EnsureNotNull("processor", processor);

			// fill offset tables

			int[] coordsX = new int[] { +1, +1, +0, -1, -1, -1, 0, 1 };
			// The eight neighbours, starting to the right and going round with y increasing
			// downward. The centre has weight 0 and is omitted.
			int[] coordsY = new int[] { 0, 1, 1, 1, 0, -1, -1, -1 };

			// Weights pair with the offsets by index. The signs run opposite to right-minus-left,
			// which has no effect because only the magnitude is kept.
			int[] weightsX = new int[] { -2, -1, 0, 1, 2, 1, 0, -1 };
			int[] weightsY = new int[] { 0, -1, -2, -1, 0, 1, 2, 1 };

			int height = processor.Height;
			int width = processor.Width;

			int maxX = width - 1;
			int maxY = height - 1;

			// Results go to a separate buffer so that every pixel reads unmodified neighbours.
			// Writing in place would feed earlier outputs into later pixels.
			uint[] outputPixels = new uint[width * height];

			// for each pixel row (Y dimension)
			Parallel.For(0, height, delegate(int dy)
			{
				// for each pixel column (X dimension)
				for (int dx = 0; dx < width; dx++)
				{
					// reset accumulators
					int accumX = 0;
					int accumY = 0;

					// for each convolution matrix weight
					for (int i = 0; i < 8; i++)
					{
						// calculate coords
						int x = dx + coordsX[i];
						int y = dy + coordsY[i];

						// sanitize coords
						if (x > maxX)
							x = maxX;
						// Border pixels reuse the nearest edge pixel.
						if (y > maxY)
							y = maxY;
						if (x < 0)
							x = 0;
						if (y < 0)
							y = 0;

						// get pixel value
						int pixelValue = (int) processor.GetPixel(x, y);

						// accumulate X & Y
						accumX += weightsX[i] * pixelValue;
						accumY += weightsY[i] * pixelValue;
					}

					// calculate gradient
					uint intensity = (uint)(System.Math.Sqrt(accumY * accumY + accumX * accumX));
					// For 8-bit input each accumulator reaches at most ±1020, so the magnitude can
					// be about 1442 and is clipped to 255.
					if (intensity > 0xFF)
						intensity = 0xFF;

					// paint pixel
					outputPixels[dy * width + dx] = intensity;
				}
			});

			// Overwrites the input with the gradient image, in row-major order.
			processor.SetPixels(outputPixels);
		}
	}
}
