using System;
using System.Collections.Generic;
using System.Drawing;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Performs foreground/background balancing on combined image objects.
	/// </summary>
	public sealed class ForegroundBackgroundBalancer
	{
		/// <summary>
		/// Executes the specified object layer using the BitmapProcessor.
		/// </summary>
		/// <param name="layer">The segmentation layer to balance.</param>
		/// <param name="p">The bitmap processor used for accessing the bitmap.</param>
		/// <param name="distance">The minimal distance to the border a background pixel has to have.</param>
		/// <param name="iterative">Determines whether the foreground/background balancing runs iterative until no more objects where discarded.</param>
		/// <returns>An object layer with combined objects consisting of far more foreground than background image objects.</returns>
		public ObjectLayer Execute(ObjectLayer layer, BitmapProcessor p, int distance, bool iterative)
		{
			bool changed;
			Accessory.EnsureNotNull("layer", layer);
			Accessory.EnsureNotNull("p", p);

			// Calculate the histograms.
			Dictionary<uint, Int32[]> histograms = new Dictionary<uint, Int32[]>();
			// Histograms are computed in parallel. Dictionary writes are not safe to run
			// concurrently, so they are made under the lock.
			Parallel.For(0, layer.Objects.Count, (i) =>
			{
				ImageObject obj = layer.Objects[i];
				Int32[] histogram = GetHistogram(obj, p);
				lock (histograms)
				{
					histograms[obj.Id] = histogram;
				}
			});

			// Generate combined foreground histogram.
			Int32[] foreground = new Int32[0x8000];
			foreach (Int32[] histogram in histograms.Values)
			{
				for (Int32 i = 0; i < 0x8000; i++)
				{
					foreground[i] += histogram[i];
				}
			}

			// Generate background histogram.
			Int32[] background = this.GetBackgroundHistogram(layer, p, distance);

			do
			{
				changed = false;
				layer = layer.CreateAbove((obj) =>
				{
					// This lookup throws KeyNotFoundException unless obj.Id belongs to an object
					// of the original layer.
					Int32[] histogram = histograms[obj.Id];
					// If the object is counted as foreground return true, else
					// subtract the histogram of that object from the foreground
					// histogram and return false.
					if (IsForeground(histogram, foreground, background))
					{
						return true;
					}
					else
					{
						lock (foreground)
						{
							for (Int32 i = 0; i < 0x8000; i++)
							{
								foreground[i] -= histogram[i];
							}
						}
						changed = true;
						return false;
					}
				});
			}
			while (iterative && changed);

			return layer;
		}

		/// <summary>
		/// Executes the specified object layer using the GrayscaleProcessor.
		/// </summary>
		/// <param name="layer">The segmentation layer to balance.</param>
		/// <param name="p">The grayscale processor used for accessing the bitmap.</param>
		/// <param name="distance">The minimal distance to the border a background pixel has to have.</param>
		/// <param name="iterative">Determines whether the foreground/background balancing runs iterative until no more objects where discarded.</param>
		/// <returns>An object layer with combined objects consisting of far more foreground than background image objects.</returns>
		public ObjectLayer Execute(ObjectLayer layer, GrayscaleProcessor p, int distance, bool iterative)
		{
			bool changed;
			Accessory.EnsureNotNull("layer", layer);
			Accessory.EnsureNotNull("p", p);

			Dictionary<uint, Int32[]> histograms = new Dictionary<uint, Int32[]>();
			Parallel.For(0, layer.Objects.Count, (i) =>
			{
				ImageObject obj = layer.Objects[i];
				Int32[] histogram = GetHistogram(obj, p);
				lock (histograms)
				{
					histograms[obj.Id] = histogram;
				}
			});

			Int32[] foreground = new Int32[0x0100];
			foreach (Int32[] histogram in histograms.Values)
			{
				for (Int32 i = 0; i < 0x0100; i++)
				{
					foreground[i] += histogram[i];
				}
			}

			Int32[] background = this.GetBackgroundHistogram(layer, p, distance);

			do
			{
				changed = false;
				layer = layer.CreateAbove((obj) =>
				{
					Int32[] histogram = histograms[obj.Id];
					if (IsForeground(histogram, foreground, background))
					{
						return true;
					}
					else
					{
						lock (foreground)
						{
							for (Int32 i = 0; i < 0x0100; i++)
							{
								foreground[i] -= histogram[i];
							}
						}
						changed = true;
						return false;
					}
				});
			}
			while (iterative && changed);

			return layer;
		}

		/// <summary>
		/// Generates the distance map to the background.
		/// </summary>
		/// <param name="map">The map.</param>
		/// <returns>The distance map to the background.</returns>
		private Map GetBackgroundDistanceMap(IMap map)
		{
			Int32 h = map.Height;
			Int32 w = map.Width;
			Map distanceMap = new Map(w, h);

			// First-Pass
			for (Int32 y = 0; y < h; y++)
			{
				for (Int32 x = 0; x < w; x++)
				{
					if (map[x, y] == 0)
					{
						UInt32 vl = map[x - 1, y];
						UInt32 vu = map[x, y - 1];
						// A neighbour outside the image gives UInt32.MaxValue, which stands for an
						// unknown distance.
						UInt32 dl = x > 0 ? distanceMap[x - 1, y] : UInt32.MaxValue;
						UInt32 du = y > 0 ? distanceMap[x, y - 1] : UInt32.MaxValue;

						// The increment is skipped at MaxValue so that an unknown distance does
						// not wrap to 0.
						if (dl < UInt32.MaxValue) { dl++; }
						if (du < UInt32.MaxValue) { du++; }

						// A background pixel next to an object is at distance 1.
						if (vl != 0) { dl = 1; }
						if (vu != 0) { du = 1; }

						UInt32 dm;
						if (dl < du) { dm = dl; } else { dm = du; }

						distanceMap[x, y] = dm;
					}
				}
			}

			// Second-Pass
			for (Int32 y = h - 1; y >= 0; y--)
			{
				for (Int32 x = w - 1; x >= 0; x--)
				{
					if (map[x, y] == 0)
					{
						UInt32 vl = map[x + 1, y];
						UInt32 vu = map[x, y + 1];
						UInt32 dl = x < w - 1 ? distanceMap[x + 1, y] : UInt32.MaxValue;
						UInt32 du = y < h - 1 ? distanceMap[x, y + 1] : UInt32.MaxValue;

						if (dl < UInt32.MaxValue) { dl++; }
						if (du < UInt32.MaxValue) { du++; }

						if (vl != 0) { dl = 1; }
						if (vu != 0) { du = 1; }

						UInt32 dm;
						if (dl < du) { dm = dl; } else { dm = du; }

						if (distanceMap[x, y] > dm)
						{
							distanceMap[x, y] = dm;
						}
					}
				}
			}

			return distanceMap;
		}

		/// <summary>
		/// Gets the background histogram.
		/// </summary>
		/// <param name="layer">The layer.</param>
		/// <param name="p">The processor.</param>
		/// <param name="distance">The minimal distance.</param>
		/// <returns>The background histogram.</returns>
		private Int32[] GetBackgroundHistogram(ObjectLayer layer, BitmapProcessor p, Int32 distance)
		{
			Int32 h = p.Height;
			Int32 w = p.Width;
			IMap distanceMap;

			// A distance of 0 or less skips the distance map and counts every background pixel.
			// Every background pixel ends with a distance of at least 1, so a distance of 1 counts
			// the same pixels.
			if (distance > 0)
			{ distanceMap = this.GetBackgroundDistanceMap(layer.Map); }
			else
			{ distanceMap = null; }

			Int32[] histogram = new Int32[0x8000];
			for (Int32 y = 0; y < h; y++)
			{
				for (Int32 x = 0; x < w; x++)
				{
					if (layer.Map[x, y] == 0)
					{
						if (distanceMap == null || distanceMap[x, y] >= distance)
						{
							UInt32 d = p.GetPixel(x, y);
							// Each 8-bit channel is divided by 8, giving 0..31, and the three are
							// packed into 15 bits. For example, (255, 128, 7) gives 31<<10 | 16<<5
							// | 0 = 32256.
							UInt32 r = (d >> 16 & 0x00FF) / 8;
							UInt32 g = (d >> 08 & 0x00FF) / 8;
							UInt32 b = (d >> 00 & 0x00FF) / 8;
							d = r << 10 | g << 5 | b;

							histogram[d]++;
						}
					}
				}
			}

			return histogram;
		}

		/// <summary>
		/// Gets the background histogram.
		/// </summary>
		/// <param name="layer">The layer.</param>
		/// <param name="p">The processor.</param>
		/// <param name="distance">The minimal distance.</param>
		/// <returns>The background histogram.</returns>
		private Int32[] GetBackgroundHistogram(ObjectLayer layer, GrayscaleProcessor p, Int32 distance)
		{
			Int32 h = p.Height;
			Int32 w = p.Width;
			IMap distanceMap;

			if (distance > 0)
			{ distanceMap = this.GetBackgroundDistanceMap(layer.Map); }
			else
			{ distanceMap = null; }

			Int32[] histogram = new Int32[0x0100];
			for (Int32 y = 0; y < h; y++)
			{
				for (Int32 x = 0; x < w; x++)
				{
					if (layer.Map[x, y] == 0)
					{
						if (distanceMap == null || distanceMap[x, y] >= distance)
						{
							// The pixel value is used directly as the bin index, so it must lie in
							// 0..255.
							histogram[p.GetPixel(x, y)]++;
						}
					}
				}
			}

			return histogram;
		}

		/// <summary>
		/// Gets the histogram of an image object.
		/// </summary>
		/// <param name="obj">The image object.</param>
		/// <param name="p">The bitmap processor used for accessing the image pixels.</param>
		/// <returns>A histogram containing the number of pixels in each of the 32768 color bins.</returns>
		private Int32[] GetHistogram(ImageObject obj, BitmapProcessor p)
		{
			Int32[] histogram = new Int32[0x8000];
			// Only the contour's bounding box is scanned, and a pixel is counted only where the
			// layer map holds this object's id.
			Rectangle box = obj.Contour.FindBoundingBox();
			Int32 bottom = box.Bottom;
			Int32 right = box.Right;
			Int32 left = box.Left;
			Int32 top = box.Top;

			for (Int32 y = top; y < bottom; y++)
			{
				for (Int32 x = left; x < right; x++)
				{
					if (obj.Layer.Map[x, y] == obj.Id)
					{
						UInt32 d = p.GetPixel(x, y);
						UInt32 r = (d >> 16 & 0x00FF) / 8;
						UInt32 g = (d >> 08 & 0x00FF) / 8;
						UInt32 b = (d >> 00 & 0x00FF) / 8;
						d = r << 10 | g << 5 | b;
						histogram[d]++;
					}
				}
			}

			return histogram;
		}

		/// <summary>
		/// Gets the histogram of an image object.
		/// </summary>
		/// <param name="obj">The image object.</param>
		/// <param name="p">The grayscale processor used for accessing the image pixels.</param>
		/// <returns>A histogram containing the number of pixels in each of the 256 grayscales.</returns>
		private Int32[] GetHistogram(ImageObject obj, GrayscaleProcessor p)
		{
			Int32[] histogram = new Int32[0x0100];
			Rectangle box = obj.Contour.FindBoundingBox();
			Int32 bottom = box.Bottom;
			Int32 right = box.Right;
			Int32 left = box.Left;
			Int32 top = box.Top;

			for (Int32 y = top; y < bottom; y++)
			{
				for (Int32 x = left; x < right; x++)
				{
					if (obj.Layer.Map[x, y] == obj.Id)
					{
						histogram[p.GetPixel(x, y)]++;
					}
				}
			}

			return histogram;
		}

		/// <summary>
		/// Determines whether the specified histogram is a foreground histogram.
		/// </summary>
		/// <param name="histogram">The histogram.</param>
		/// <param name="foreground">The foreground histogram.</param>
		/// <param name="background">The background histogram.</param>
		/// <returns>
		/// 	<c>true</c> if the specified histogram is a foreground histogram; otherwise, <c>false</c>.
		/// </returns>
		private Boolean IsForeground(Int32[] histogram, Int32[] foreground, Int32[] background)
		{
			Int32 backgroundCount = 0;
			Int32 foregroundCount = 0;
			Int32 value;
			Int32 length = histogram.Length;

			for (Int32 i = 0; i < length; i++)
			{
				value = histogram[i];

				// Ties count as background: a bin is foreground only if it holds strictly more
				// foreground pixels than background pixels.
				if (foreground[i] > background[i])
				{ foregroundCount += value; }
				else
				{ backgroundCount += value; }
			}

			// Ties keep the object. An empty histogram gives 0 >= 0 and is kept as well.
			return foregroundCount >= backgroundCount;
		}
	}
}
