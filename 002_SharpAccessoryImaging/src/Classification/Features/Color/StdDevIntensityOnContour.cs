/*
 * Computes the sample standard deviation of the intensities read at the points of an image
 * object's contour, for a color or a gray image. ProcessLayer passes each object's Contour to the
 * matching GetValue through Parallel.For and appends the result to that object's Features.
 * GetValue uses only the contour points, never a label map, and computes the mean before the
 * deviations.
 */
#region Using directives

using System;
using System.Drawing;

using SharpAccessory.Imaging.Processors;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

#endregion

namespace SharpAccessory.Imaging.Classification.Features.Color
{
	public sealed class StdDevIntensityOnContour : Feature
	{
		private const string NAME = "StdDevIntensityOnContour";

		#region Public interface

		public StdDevIntensityOnContour(double value)
			: base(NAME, value)
		{
		}

		public static void ProcessLayer(ObjectLayer layer, BitmapProcessor processor)
		{
			Accessory.EnsureNotNull("layer", layer);
			Accessory.EnsureNotNull("processor", processor);

			Parallel.For(0, layer.Objects.Count, delegate(int i)
			{
				var imageObject = layer.Objects[i];

				double value = StdDevIntensityOnContour.GetValue(imageObject.Contour, processor);

				imageObject.Features.Add(new StdDevIntensityOnContour(value));
			});
		}

		public static void ProcessLayer(ObjectLayer layer, GrayscaleProcessor processor)
		{
			Accessory.EnsureNotNull("layer", layer);
			Accessory.EnsureNotNull("processor", processor);

			Parallel.For(0, layer.Objects.Count, delegate(int i)
			{
				var imageObject = layer.Objects[i];

				double value = StdDevIntensityOnContour.GetValue(imageObject.Contour, processor);

				imageObject.Features.Add(new StdDevIntensityOnContour(value));
			});
		}

		/// <summary>
		/// Each point is first reduced to the mean of its three channels. These values are stored
		/// in an array sized to Length so that the second loop can subtract the finished mean.
		/// </summary>
		public static double GetValue(Contour contour, BitmapProcessor processor)
		{
			Accessory.EnsureNotNull("contour", contour);
			Accessory.EnsureNotNull("processor", processor);

			// An empty contour returns NaN before the array is allocated.
			if (contour.IsEmpty)
				return Double.NaN;

			int total = contour.Length;

			double[] values = new double[total];

			double avg, value, sum = 0;
			uint red, green, blue;
			int i;

			for (i = 0; i < total; i++)
			{
				Point point = contour[i];

				uint bgr = processor[point.X, point.Y];
				red = (bgr & 0xff0000) >> 16;
				green = (bgr & 0xff00) >> 8;
				blue = bgr & 0xff;

				value = (red + green + blue) / 3d;

				sum += value;

				values[i] = value;
			}

			avg = sum / total;

			sum = 0;
			double delta;

			for (i = 0; i < total; i++)
			{
				delta = values[i] - avg;
				sum += delta * delta;
			}

			// Uses the sample form, dividing by total − 1. Gray levels 10 and 30 give mean 20 and
			// squared deviations 100 + 100 = 200, so 200 / 1 = 200 and the result is about 14.14.
			// A contour with one point gives 0 / 0, which is NaN.
			return System.Math.Sqrt(sum / (total - 1));
		}

		/// <summary>
		/// The gray variant reads one value per point and otherwise follows the same two passes.
		/// </summary>
		public static double GetValue(Contour contour, GrayscaleProcessor processor)
		{
			Accessory.EnsureNotNull("contour", contour);
			Accessory.EnsureNotNull("processor", processor);

			if (contour.IsEmpty)
				return Double.NaN;

			int total = contour.Length;

			double[] values = new double[total];

			double avg, sum = 0;
			uint value;
			int i;

			for (i = 0; i < total; i++)
			{
				Point point = contour[i];

				value = processor[point.X, point.Y];

				sum += value;

				values[i] = value;
			}

			avg = sum / total;

			sum = 0;
			double delta;

			for (i = 0; i < total; i++)
			{
				delta = values[i] - avg;
				sum += delta * delta;
			}

			return System.Math.Sqrt(sum / (total - 1));
		}

		#endregion
	}
}
