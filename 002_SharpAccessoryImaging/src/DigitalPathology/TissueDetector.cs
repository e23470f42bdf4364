using System;
using SharpAccessory.Imaging.Filters;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Math;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.DigitalPathology
{
	/// <summary>
	/// Finds tissue by local contrast. Pixels whose disc neighbourhood varies by more than
	/// noiseLevel seed the map. Seeded regions are then filled, eroded by the radius, and filtered
	/// by intensity histograms before the final labelling.
	/// </summary>
	public sealed class TissueDetector
	{
		#region Constants
		
		private static readonly int MAX_RADIUS = 99;

		#endregion


		public ObjectLayer Execute(GrayscaleProcessor processor, int radius, int noiseLevel)
		{
			Accessory.EnsureNotNull("processor", processor);
			// Work per pixel grows with radius squared, because every pixel scans a (2·radius+1)²
			// window.
			Accessory.CheckArgument("radius", radius, 1, MAX_RADIUS);

			// calc dimension boundaries for easier reading
			int height = processor.Height;
			int width  = processor.Width;
			int maxY   = height - 1;
			int maxX   = width  - 1;


			/* building initial segmentation map */

			// map tissue regions only
			// 1 == tissue, 0 == maybe tissue
			Map map = new Map(width, height);

			// loop for each row
			Parallel.For(0, height, delegate(int dy)
			{
				// row boundaries
				int eyMax = dy + radius;
				// Each iteration writes only map cells in its own row dy, so rows can run in
				// parallel.
				int eyMin = dy - radius;

				if (eyMax > maxY)
					eyMax = maxY;

				if (eyMin < 0)
					eyMin = 0;


				// loop for each column
				for (int dx = 0; dx < width; dx++)
				{
					// column boundaries
					int exMax = dx + radius;
					int exMin = dx - radius;

					if (exMax > maxX)
						exMax = maxX;

					if (exMin < 0)
						exMin = 0;


					// loop within "brush" radius to get the extreme values
					uint min = 0xFF;
					// These start values assume 8-bit pixels. The centre pixel is always inside
					// the disc, so min ≤ max and max - min cannot underflow.
					uint max = 0x00;

					for (int y = eyMin; y <= eyMax; y++)
					for (int x = exMin; x <= exMax; x++)
					{
						// The square window is only the bounding box. Pixels outside the Euclidean
						// disc are ignored.
						if (Geometry.GetDistance(dx, dy, x, y) > radius)
							continue;

						uint value = processor.GetPixel(x, y);

						if (value < min)
							min = value;

						if (value > max)
							max = value;
					}

					// should be tissue?
					if (max - min > noiseLevel)
						map[dx, dy] = 1;
				}
			});

			// detect connected components
			ConnectedComponentCollector collector = new ConnectedComponentCollector();
			ObjectLayer layer = collector.Execute(map);

			// fill each object's contour
			Parallel.For(0, layer.Objects.Count, delegate(int i)
			{
				// Fills each object's contour in the map with 1. Iterations run in parallel on the
				// shared map.
				layer.Objects[i].Contour.Fill(map, 1, false);
			});

			// erode map
			Erode(map, radius);

			// balance map to filter out holes/weak objects
			Balance(map, processor);


			// detect connected components
			layer = collector.Execute(map);


			// return final tissue map
			return layer;
		}

		/// <summary>
		/// Clears a foreground pixel when its intensity is more common in the background. For
		/// example, a value seen 500 times in background and 30 in foreground is cleared.
		/// Histograms are computed once before the loop, so removals do not change the counts.
		/// </summary>
		private void Balance(Map map, GrayscaleProcessor processor)
		{
			// calc dimension boundaries for easier reading
			int height = map.Height;
			int width  = map.Width;


			// calculate histograms
			int[] bgHistogram = GetBackgroundHistogram(map, processor);
			int[] fgHistogram = GetForegroundHistogram(map, processor);


			// remove weak pixels
			for (int y = 0; y < height; y++)
			for (int x = 0; x < width;  x++)
			if (map[x, y] != 0)
			{
				// get pixel intensity
				uint dot = processor.GetPixel(x, y);

				// count its occurrencies
				// remove it if becomes weak
				if (bgHistogram[(int) dot] > fgHistogram[(int) dot])
					map[x, y] = 0;
			}
		}

		private void Erode(Map map, int radius)
		{
			// calc dimension boundaries for easier reading
			int height = map.Height;
			int width  = map.Width;


			// calculate distances to background
			DistanceTransformation dt = new DistanceTransformation();
			// Clears every pixel closer than radius to background, shrinking each region by the
			// radius.
			double[,] distances = dt.Execute(map);


			// erode foreground area
			for (int y = 0; y < height; y++)
			for (int x = 0; x < width;  x++)
			if (distances[x, y] < radius)
				map[x, y] = 0;
		}

		private int[] GetBackgroundHistogram(Map map, GrayscaleProcessor processor)
		{
			// calc dimension boundaries for easier reading
			int height = map.Height;
			int width  = map.Width;

			int[] histogram = new int[256];
			for (int y = 0; y < height; y++)
			for (int x = 0; x < width; x++)
			{
				if (map[x, y] == 0)
				{
					uint pixel = processor.GetPixel(x, y);
					// Indexing by pixel value assumes values 0–255.
					histogram[(int) pixel]++;
				}
			}

			return histogram;
		}

		private int[] GetForegroundHistogram(Map map, GrayscaleProcessor processor)
		{
			// calc dimension boundaries for easier reading
			int height = map.Height;
			int width  = map.Width;

			int[] histogram = new int[256];
			for (int y = 0; y < height; y++)
			for (int x = 0; x < width; x++)
			{
				if (map[x, y] != 0)
				{
					uint pixel = processor.GetPixel(x, y);
					histogram[(int) pixel]++;
				}
			}

			return histogram;
		}
	}
}
