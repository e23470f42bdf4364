/*
 * Computes the mean intensity along an image object's contour only, for a color or a gray image.
 * ProcessLayer passes each object's Contour to the matching GetValue through Parallel.For and
 * appends the result to that object's Features. GetValue reads the image at each contour point and
 * does not use the layer's label map.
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
	public sealed class MeanIntensityOnContour : Feature
	{
		private const string NAME = "MeanIntensityOnContour";

		#region Public interface

		public MeanIntensityOnContour(double value)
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

				double value = MeanIntensityOnContour.GetValue(imageObject.Contour, processor);

				imageObject.Features.Add(new MeanIntensityOnContour(value));
			});
		}

		public static void ProcessLayer(ObjectLayer layer, GrayscaleProcessor processor)
		{
			Accessory.EnsureNotNull("layer", layer);
			Accessory.EnsureNotNull("processor", processor);

			Parallel.For(0, layer.Objects.Count, delegate(int i)
			{
				var imageObject = layer.Objects[i];

				double value = MeanIntensityOnContour.GetValue(imageObject.Contour, processor);

				imageObject.Features.Add(new MeanIntensityOnContour(value));
			});
		}

		/// <summary>
		/// Each point counts three channel values, so the divisor is 3 × Length. Two points with
		/// channels 10, 20, 30 and 40, 50, 60 give 210 / 6 = 35.
		/// </summary>
		public static double GetValue(Contour contour, BitmapProcessor processor)
		{
			Accessory.EnsureNotNull("contour", contour);
			Accessory.EnsureNotNull("processor", processor);

			// An empty contour returns NaN before any division takes place.
			if (contour.IsEmpty)
				return Double.NaN;

			int length = contour.Length;
			uint red, green, blue;

			double sum = 0;

			uint bgr;

			for (int i = 0; i < length; i++)
			{
				Point point = contour[i];

				bgr = processor[point.X, point.Y];
				red = (bgr & 0xff0000) >> 16;
				green = (bgr & 0xff00) >> 8;
				blue = bgr & 0xff;

				sum += red + green + blue;
			}

			int total = 3 * length;

			return sum / total;
		}

		/// <summary>
		/// The gray variant divides by the number of contour points, with one value read per point.
		/// </summary>
		public static double GetValue(Contour contour, GrayscaleProcessor processor)
		{
			Accessory.EnsureNotNull("contour", contour);
			Accessory.EnsureNotNull("processor", processor);

			if (contour.IsEmpty)
				return Double.NaN;

			int total = contour.Length;
			double sum = 0;

			for (int i = 0; i < total; i++)
			{
				Point point = contour[i];

				sum += processor[point.X, point.Y];
			}

			return sum / total;
		}

		#endregion
	}
}
