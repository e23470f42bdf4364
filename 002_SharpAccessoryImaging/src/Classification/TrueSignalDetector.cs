/*
 * Searches all 256 gray levels for the threshold that best separates labelled objects from
 * background. Each object's histogram comes from pixels carrying its id in the label map, and
 * background is every pixel labelled 0. For each level it counts pixel-level true positives, false
 * negatives and false positives, derives precision, recall and F-measure, and keeps the level with
 * the highest F-measure; AnalysisInfo returns that level with the figures of every level.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using SharpAccessory.Collections;
using SharpAccessory.Imaging;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Classification
{
	public sealed class TrueSignalDetector
	{
		//---------------------------------------------------------------------
		public AnalysisInfo Execute(ObjectLayer layer, GrayscaleProcessor processor)
		{
			// Defaults to judging each object by its brightest pixel.
			return Execute(layer, processor, Mode.Maximum);
		}
		//---------------------------------------------------------------------
		public AnalysisInfo Execute(ObjectLayer layer, GrayscaleProcessor processor, Mode mode)
		{
			Accessory.EnsureNotNull("layer", layer);
			Accessory.EnsureNotNull("processor", processor);

			ObjectInfo[] objects = new ObjectInfo[layer.Objects.Count];
			ThresholdInfo[] thresholds = new ThresholdInfo[256];


			// Each delegate call writes only objects[i], so no two calls share an output slot.
			Parallel.For(0, layer.Objects.Count, delegate(int i)
			{
				ImageObject obj = layer.Objects[i];
				int[] histo = GetHistogram(obj, processor);
				objects[i] = new ObjectInfo(histo);
			});

			int[] background = GetBackgroundHistogram(layer, processor);

			double precision, recall, fMeasure, bTp, bTn, bFp, bFn, ratio;
			double bestFmeasure = -1;
			int bestThreshold = -1;

			for (int i = 0; i < 256; i++)
			{
				bTp = 0;
				bTn = 0;
				bFp = 0;
				bFn = 0;
				// Background pixels brighter than i count as false positives.
				for (int j = i + 1; j < 256; j++)
					bFp += background[j];

				for (int k = 0; k < objects.Length; k++)
				{
					ObjectInfo obj = objects[k];

					// An object whose statistic for the chosen mode is not above i counts as
					// undetected and is left out entirely: its pixels add to neither true
					// positives nor false negatives.
					if (mode == Mode.Maximum && obj.maximum <= i) continue;
					if (mode == Mode.Minimum && obj.minimum <= i) continue;
					if (mode == Mode.Mean && obj.mean <= i) continue;

					for (int j = i + 1; j < 256; j++)
						bTp += obj.histogram[j];

					for (int j = 0; j <= i; j++)
						bFn += obj.histogram[j];

					// Counts detected objects, which gives ratio below.
					bTn++;
				}

				// If no pixel lies above i, precision is 0/0 = NaN, and NaN never compares
				// greater, so that level cannot win. Example: 20 object pixels above i, 10 at or
				// below, and 5 background pixels above give precision 0.8, recall about 0.667 and
				// F-measure about 0.727.
				precision = bTp / (bTp + bFp);
				recall = bTp / (bTp + bFn);
				fMeasure = 2 * precision * recall / (precision + recall);
				ratio = bTn / layer.Objects.Count;

				// Strictly greater, so among equal scores the lowest level wins; bestThreshold
				// stays -1 if every F-measure is NaN.
				if (fMeasure > bestFmeasure)
				{
					bestThreshold = i;
					bestFmeasure = fMeasure;
				}

				thresholds[i] = new ThresholdInfo(i, ratio, fMeasure, precision, recall);
			}

			return new AnalysisInfo(thresholds, bestThreshold);
		}
		//---------------------------------------------------------------------
		private int[] GetBackgroundHistogram(ObjectLayer layer, GrayscaleProcessor processor)
		{
			int w, h;
			h = processor.Height;
			w = processor.Width;
			int[] histo = new int[256];

			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					// Label 0 in the layer map marks background.
					if (layer.Map[x, y] == 0)
						histo[processor.GetPixel(x, y)]++;
				}
			}

			return histo;
		}
		//---------------------------------------------------------------------
		private int[] GetHistogram(ImageObject obj, GrayscaleProcessor processor)
		{
			// Only the bounding box is scanned, up to Right and Bottom exclusive, and only pixels
			// labelled with this object's id are counted.
			Rectangle rect = obj.Contour.FindBoundingBox();
			int w, h, x1, y1;
			h = rect.Bottom;
			w = rect.Right;
			x1 = rect.X;
			y1 = rect.Y;

			int[] histo = new int[256];

			for (int y = y1; y < h; y++)
			{
				for (int x = x1; x < w; x++)
				{
					// Reads the object's own layer map, not the layer passed to Execute.
					if (obj.Layer.Map[x, y] == obj.Id)
						histo[processor.GetPixel(x, y)]++;
				}
			}

			return histo;
		}
		//---------------------------------------------------------------------
		public enum Mode
		{
			Maximum,
			Mean,
			Minimum
		}
		//---------------------------------------------------------------------
		public class AnalysisInfo
		{
			/// <summary>
			/// Per-level results for levels 0 to 255 in order, plus the index of the best one.
			/// </summary>
			private ThresholdInfoCollection allThresholds;
			private int optimalThreshold;
			//---------------------------------------------------------------------
			public int OptimalThreshold { get { return optimalThreshold; } }
			public ThresholdInfoCollection AllThresholds { get { return allThresholds; } }
			//---------------------------------------------------------------------
			public AnalysisInfo(ThresholdInfo[] allThresholds, int optimalThreshold)
			{
				this.optimalThreshold = optimalThreshold;
				this.allThresholds = new ThresholdInfoCollection(allThresholds);
			}
			//---------------------------------------------------------------------
		}
		//---------------------------------------------------------------------
		public class ThresholdInfo
		{
			private double precision, fMeasure;
			private int threshold;
			private double recall, ratio;
			//---------------------------------------------------------------------
			public int Threshold { get { return threshold; } }
			/// <summary>
			/// Fraction of all objects counted as detected at this threshold.
			/// </summary>
			public double Ratio { get { return ratio; } }
			public double FMeasure { get { return fMeasure; } }
			public double Precision { get { return precision; } }
			public double Recall { get { return recall; } }
			//---------------------------------------------------------------------
			public ThresholdInfo(int threshold, double ratio, double fMeasure, double precision, double recall)
			{
				this.threshold = threshold;
				this.precision = precision;
				this.fMeasure = fMeasure;
				this.recall = recall;
				this.ratio = ratio;
			}
			//---------------------------------------------------------------------
		}
		//---------------------------------------------------------------------
		public class ThresholdInfoCollection : ReadOnlyCollection<ThresholdInfo>
		{
			//---------------------------------------------------------------------
			public ThresholdInfoCollection(ThresholdInfo[] thresholds)
				: base(thresholds, true)
			{ }
			//---------------------------------------------------------------------
		}
		//---------------------------------------------------------------------
		private class ObjectInfo
		{
			public int[] histogram;
			public double minimum, maximum, mean;
			//---------------------------------------------------------------------
			public ObjectInfo(int[] histogram)
			{
				this.histogram = histogram;
				// An empty histogram gives minimum and maximum -1 and mean 0/0 = NaN. Example: 2
				// pixels at 10 and 1 at 40 give minimum 10, maximum 40 and mean 20.
				this.minimum = GetMinimum(histogram);
				this.maximum = GetMaximum(histogram);
				this.mean = GetMean(histogram);
			}
			//---------------------------------------------------------------------
			private double GetMinimum(int[] histogram)
			{
				for (int i = 0; i < 256; i++)
				{
					if (histogram[i] > 0)
						return i;
				}

				return -1;
			}
			//---------------------------------------------------------------------
			private double GetMaximum(int[] histogram)
			{
				for (int i = 255; i >= 0; i--)
				{
					if (histogram[i] > 0)
						return i;
				}

				return -1;
			}
			//---------------------------------------------------------------------
			private double GetMean(int[] histogram)
			{
				double N = 0, mean = 0;
				int h;
				for (int i = 0; i < 256; i++)
				{
					h = histogram[i];
					mean += i * h;
					N += h;
				}

				return mean / N;
			}
			//---------------------------------------------------------------------
		}
	}
}
