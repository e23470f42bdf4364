using System;
using System.Drawing;

using SharpAccessory.Imaging.Filters;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Imaging.Classification.Features.Color;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Classification.Features.Gradient
{
    /// <summary>
    /// Denotes the value change from the outline of an<see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/> to its surroundings.
    /// </summary>
    public sealed class ContourGradient : Feature
    {
        /// <summary>
        /// Both ProcessLayer overloads add the feature under this same name, whichever kind of
        /// image was used to compute it.
        /// </summary>
        private const string NAME = "ContourGradient";

        /// <summary>
        /// Initializes a new instance of the <see cref="ContourGradient"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public ContourGradient(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Processes the given <see cref="ObjectLayer"/> with the given original image.
        /// </summary>
        /// <param name="layer">The <see cref="ObjectLayer"/> to process.</param>
        /// <param name="processor">The original image of the layer.</param>
        public static void ProcessLayer(ObjectLayer layer, BitmapProcessor processor)
        {
            Accessory.EnsureNotNull("layer", layer);
            Accessory.EnsureNotNull("processor", processor);

            // Each iteration reads one object and adds only to that object's Features, so no two
            // iterations write to the same feature list.
            Parallel.For(0, layer.Objects.Count, i =>
            {
                ImageObject o = layer.Objects[i];
                double val = GetValue(o.Contour, processor);
                o.Features.Add(new ContourGradient(val));
            });
        }

        /// <summary>
        /// Processes the given <see cref="ObjectLayer"/> with the given gradient image.
        /// </summary>
        /// <param name="layer">The <see cref="ObjectLayer"/> to process.</param>
        /// <param name="processor">The <see cref="GrayscaleProcessor"/> containing the gradient image of the layer.</param>
        public static void ProcessLayer(ObjectLayer layer, GrayscaleProcessor processor)
        {
            Accessory.EnsureNotNull("layer", layer);
            Accessory.EnsureNotNull("processor", processor);

            Parallel.For(0, layer.Objects.Count, i =>
            {
                ImageObject o = layer.Objects[i];
                double val = GetValue(o.Contour, processor);
                o.Features.Add(new ContourGradient(val));
            });
        }

        /// <summary>
        /// Gets the value of the <see cref="ContourGradient"/> feature for the specified <see cref="Contour"/>
        /// using the specified original image.
        /// </summary>
        /// <param name="contour">The <see cref="Contour"/> to process.</param>
        /// <param name="processor">The original image of the layer.</param>
        /// <returns>The value of the <see cref="ContourGradient"/> for the given <see cref="Contour"/>.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="contour"/> or <paramref name="processor"/> is <c>null</c>.</exception>
        public static double GetValue(Contour contour, BitmapProcessor processor)
        {
            Accessory.EnsureNotNull("contour", contour);
            Accessory.EnsureNotNull("processor", processor);

            // An empty contour yields NaN and no pixels are read for it.
            if (contour.IsEmpty) return double.NaN;

            // The result is positive when the contour is brighter than the points from
            // ContourTracing.GetTestPoints, and negative when it is darker.
            double meanIntensityOfBorder = MeanIntensityOnContour.GetValue(contour, processor);
            double meanIntensityOfOutsideBorder = GetMeanIntensity(new ContourTracing().GetTestPoints(contour), processor);

            // For example, a border mean of 120 and a test-point mean of 80 give 40.
            return meanIntensityOfBorder - meanIntensityOfOutsideBorder;
        }

        /// <summary>
        /// Gets the value of the <see cref="ContourGradient"/> feature for the specified <see cref="Contour"/>
        /// using the specified gradient image.
        /// </summary>
        /// <param name="contour">The <see cref="Contour"/> to process.</param>
        /// <param name="processor">The <see cref="GrayscaleProcessor"/> containing the gradient image of the layer.</param>
        /// <returns>The value of the <see cref="ContourGradient"/> for the given <see cref="Contour"/>.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="contour"/> or <paramref name="processor"/> is <c>null</c>.</exception>
        public static double GetValue(Contour contour, GrayscaleProcessor processor)
        {
            Accessory.EnsureNotNull("contour", contour);
            Accessory.EnsureNotNull("processor", processor);

            if (contour.IsEmpty) return double.NaN;

            double meanIntensityOfBorder = MeanIntensityOnContour.GetValue(contour, processor);
            double meanIntensityOfOutsideBorder = GetMeanIntensity(new ContourTracing().GetTestPoints(contour), processor);

            return meanIntensityOfBorder - meanIntensityOfOutsideBorder;
        }

        /// <summary>
        /// Averages over channel values, not over pixels. Each pixel adds its r, g and b and raises
        /// count by three.
        /// </summary>
        private static double GetMeanIntensity(Point[] points, BitmapProcessor processor)
        {
            // No points gives NaN, the same as the empty-contour case in GetValue.
            if (points.Length == 0) return double.NaN;

            int width;
            int height = processor.Height;
            width = processor.Width;
            uint val, r, g, b;
            int n, count;
            double result;

            n = points.Length;

            count = 0;
            result = 0;

            Point p;
            for (int i = 0; i < n; i++)
            {
                p = points[i];

                // Test points outside the image are skipped and not counted, so they do not pull
                // the mean down.
                if (p.X >= 0 && p.Y >= 0 && p.X < width && p.Y < height)
                {
                    val = processor[p.X, p.Y];
                    // Channels are taken from the low 24 bits, and higher bits are ignored. For
                    // 0x336699 this gives r = 51, g = 102 and b = 153, which adds 306 with count
                    // 3, a mean of 102.
                    r = (val & 0xFF0000) >> 16;
                    g = (val & 0x00FF00) >> 8;
                    b = val & 0x0000FF;
                    result += (r + g + b);
                    count += 3;
                }
            }
            // If every point lay outside the image, count is 0 and 0.0 / 0 gives NaN.
            return result / count;
        }

        /// <summary>
        /// Same as the colour overload, but each pixel adds a single value and count grows by one.
        /// </summary>
        private static double GetMeanIntensity(Point[] points, GrayscaleProcessor processor)
        {
            if (points.Length == 0) return double.NaN;

            int width;
            int height = processor.Height;
            width = processor.Width;
            int n, count;
            double result;

            n = points.Length;

            count = 0;
            result = 0;

            Point p;
            for (int i = 0; i < n; i++)
            {
                p = points[i];

                if (p.X >= 0 && p.Y >= 0 && p.X < width && p.Y < height)
                {
                    result += processor[p.X, p.Y];
                    count += 1;
                }
            }
            // This is also NaN when no point lies inside the image.
            return result / count;
        }
    }
}
