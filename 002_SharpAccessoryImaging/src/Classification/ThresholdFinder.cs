/*
 * Picks a gray-level threshold by Otsu's method: a 256-bin histogram of the processor's pixels is
 * scanned for the split with the largest between-class variance, and that level is returned, or -1
 * when no split qualifies.
 */
using System;
using System.Drawing.Imaging;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Imaging;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Threading;


namespace SharpAccessory.Imaging.Classification
{
	public sealed class ThresholdFinder
	{
		//---------------------------------------------------------------------
		public int FindOptimalThreshold(GrayscaleProcessor processor)
		{
			int[] histo = GetHistogram(processor);
			return FindOptimalThreshold(histo);
		}
		//---------------------------------------------------------------------
		public int FindOptimalThreshold(int[] histogram)
		{
			Accessory.EnsureNotNull("histogram", histogram);

			int length = histogram.Length;
			// The last bin is excluded, because splitting after it would put every pixel in the
			// lower class.
			int levelMax = length - 2;
			double weightMax = double.MinValue;
			int level = -1;
			double m = 0;
			double avgMAll = 0;
			double avgM = 0;
			int i;

			long sum = 0;
			for (i = 0; i < length; i++)
				sum += histogram[i];

			if (sum == 0)
				return -1;

			for (i = 0; i < length; i++)
			{
				// Levels are weighted as i + 1; the shift cancels in avgMAll * m - avgM, so it
				// does not move the chosen level.
				int tmp = i + 1;
				float temp = (float)histogram[i] / sum;
				avgMAll += tmp * temp;
			}

			for (i = 0; i <= levelMax; i++)
			{
				int tmp = i + 1;
				float temp = (float)histogram[i] / sum;
				avgM += tmp * temp;
				m += temp;

				// Splits with an empty side would divide by zero and are skipped. Example: {2, 0,
				// 2} scores 1 at level 0 and again 1 at level 1, and 0 is kept since only a
				// strictly larger score replaces it.
				if (m != 0 && m != 1)
				{
					double t = System.Math.Pow(avgMAll * m - avgM, 2) / (m * (1 - m));

					if (t > weightMax)
					{
						level = i;
						weightMax = t;
					}
				}
			}

			return level;
		}
		//---------------------------------------------------------------------
		public int[] GetHistogram(GrayscaleProcessor processor)
		{
			Accessory.EnsureNotNull("processor", processor);
			uint[] buffer = processor.GetPixels();
			int[] histogram = new int[256];
			byte pixel;

			for (int i = 0; i < buffer.Length; i++)
			{
				// The cast keeps only the low eight bits of each pixel value.
				pixel = (byte)buffer[i];
				histogram[pixel]++;
			}

			return histogram;
		}
		//---------------------------------------------------------------------
	}
}
