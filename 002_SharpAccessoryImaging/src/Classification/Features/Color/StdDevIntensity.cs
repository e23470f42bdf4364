/*
 * Computes the spread of pixel intensities inside an image object as a sample standard deviation,
 * for a color or a gray image. ProcessLayer runs the matching GetValue for each object of a layer
 * through Parallel.For and appends the result to that object's Features. GetValue keeps the pixels
 * in the contour bounding box whose layer-map label equals the object's Id. It then makes two
 * passes: the first finds the mean and the second sums squared deviations from it.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;

using SharpAccessory.Imaging.Processors;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

#endregion

namespace SharpAccessory.Imaging.Classification.Features.Color
{
	public sealed class StdDevIntensity : Feature
	{
		private const string NAME = "StdDevIntensity";

		#region Public interface

		public StdDevIntensity(double value)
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

				double value = StdDevIntensity.GetValue(imageObject, processor);

				imageObject.Features.Add(new StdDevIntensity(value));
			});
		}

		public static void ProcessLayer(ObjectLayer layer, GrayscaleProcessor processor)
		{
			Accessory.EnsureNotNull("layer", layer);
			Accessory.EnsureNotNull("processor", processor);

			Parallel.For(0, layer.Objects.Count, delegate(int i)
			{
				var imageObject = layer.Objects[i];

				double value = StdDevIntensity.GetValue(imageObject, processor);

				imageObject.Features.Add(new StdDevIntensity(value));
			});
		}

		/// <summary>
		/// Each pixel is first reduced to the mean of its three channels (bits 16–23, 8–15 and
		/// 0–7). These per-pixel values are kept in values because the second pass needs the
		/// finished mean before it can measure deviations.
		/// </summary>
		public static double GetValue(ImageObject imageObject, BitmapProcessor processor)
		{
			Accessory.EnsureNotNull("imageObject", imageObject);
			Accessory.EnsureNotNull("processor", processor);
			// The label map comes from imageObject.Layer, so the object must already belong to a
			// layer.
			imageObject.EnsureAssignedToLayer();

			Rectangle rectangle = imageObject.Contour.FindBoundingBox();
			int left, right, top, bottom;
			IMap map;
			uint id;

			bottom = rectangle.Bottom;
			right = rectangle.Right;
			top = rectangle.Y;
			left = rectangle.X;
			map = imageObject.Layer.Map;
			id = imageObject.Id;

			var values = new List<double>();

			int total = 0;
			double sum = 0, avg;

			for (int y = top; y < bottom; y++)
			{
				for (int x = left; x < right; x++)
				{
					if (map[x, y] == id)
					{
						uint bgr = processor[x, y];
						uint red = (bgr & 0xff0000) >> 16;
						uint green = (bgr & 0xff00) >> 8;
						uint blue = bgr & 0xff;

						double value = (red + green + blue) / 3d;

						sum += value;

						total++;

						values.Add(value);
					}
				}
			}

			// No pixel inside the box carried the object's Id.
			if (total == 0)
				return Double.NaN;

			avg = sum / total;

			sum = 0;

			for (int i = 0; i < total; i++)
			{
				double delta = values[i] - avg;

				sum += delta * delta;
			}

			// Uses the sample form, dividing by total − 1. Values 2, 4 and 6 give mean 4 and
			// squared deviations 4 + 0 + 4 = 8, so 8 / 2 = 4 and the result is 2. A single
			// matching pixel gives 0 / 0, which is NaN in double arithmetic.
			return System.Math.Sqrt(sum / (total - 1));
		}

		/// <summary>
		/// In the gray variant each matching pixel's single value goes straight into the list; the
		/// rest of the computation is unchanged.
		/// </summary>
		public static double GetValue(ImageObject imageObject, GrayscaleProcessor processor)
		{
			Accessory.EnsureNotNull("imageObject", imageObject);
			Accessory.EnsureNotNull("processor", processor);
			imageObject.EnsureAssignedToLayer();

			Rectangle rectangle = imageObject.Contour.FindBoundingBox();
			int left, right, top, bottom;
			IMap map;
			uint id;

			bottom = rectangle.Bottom;
			right = rectangle.Right;
			top = rectangle.Y;
			left = rectangle.X;
			map = imageObject.Layer.Map;
			id = imageObject.Id;

			var values = new List<double>();

			int total = 0;
			double sum = 0, avg;

			for (int y = top; y < bottom; y++)
			{
				for (int x = left; x < right; x++)
				{
					if (map[x, y] == id)
					{
						uint gray = processor[x, y];

						sum += gray;

						total++;

						values.Add(gray);
					}
				}
			}

			if (total == 0)
				return Double.NaN;

			avg = sum / total;

			sum = 0;

			for (int i = 0; i < total; i++)
			{
				double delta = values[i] - avg;

				sum += delta * delta;
			}

			return System.Math.Sqrt(sum / (total - 1));
		}

		#endregion
	}
}
