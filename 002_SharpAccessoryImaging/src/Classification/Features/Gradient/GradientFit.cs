using System;
using System.Collections.Generic;
using System.Drawing;

using SharpAccessory.Imaging.Processors;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Classification.Features.Gradient
{
    /// <summary>
    /// Denotes the relative quantity of <see cref="Point"/>s of an <see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/> that have local maximum gradient.
    /// </summary>
    public sealed class GradientFit : Feature
    {
        private const string NAME = "GradientFit";

        /// <summary>
        /// Initializes a new instance of the <see cref="GradientFit"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public GradientFit(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Processes the given <see cref="ObjectLayer"/>.
        /// </summary>
        /// <param name="layer">The <see cref="ObjectLayer"/> to process.</param>
        /// <param name="gradientImage">The <see cref="GrayscaleProcessor"/> containing the gradient image of the layer.</param>
        public static void ProcessLayer(ObjectLayer layer, GrayscaleProcessor gradientImage)
        {
            Accessory.EnsureNotNull("layer", layer);
            Accessory.EnsureNotNull("gradientImage", gradientImage);

            Parallel.For(0, layer.Objects.Count, i =>
            {
                ImageObject o = layer.Objects[i];
                double val = GetValue(o.Contour, gradientImage);
                o.Features.Add(new GradientFit(val));
            });
        }

        /// <summary>
        /// Gets the value of the <see cref="GradientFit"/> feature for a given <see cref="Contour"/> and gradient image.
        /// </summary>
        /// <param name="contour">The <see cref="Contour"/> to process.</param>
        /// <param name="gradientImage">The <see cref="GrayscaleProcessor"/> containing the gradient image of the layer.</param>
        /// <returns>The value of the <see cref="GradientFit"/> feature for the given <see cref="Contour"/> and gradient image.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="contour"/> or <paramref name="gradientImage"/> is <c>null</c>.</exception>
        public static double GetValue(Contour contour, GrayscaleProcessor gradientImage)
        {
            Accessory.EnsureNotNull("contour", contour);
            Accessory.EnsureNotNull("gradientImage", gradientImage);

            if (contour.IsEmpty) return double.NaN;

            // The eight neighbour offsets, one for each straight and diagonal neighbour.
            int[] ix = new int[] { 1, 1, 0, -1, -1, -1, 0, 1 };
            int[] iy = new int[] { 0, 1, 1, 1, 0, -1, -1, -1 };

            // Contour points are excluded as neighbours, so a point is compared only with pixels
            // off the contour.
            HashSet<Point> backgroundPoints = new HashSet<Point>(contour.GetPoints());
            int n;
            double numberOfMaxima;
            bool isMaximum;
            uint gray;
            int x, y;
            Point p;

            n = contour.Length;
            numberOfMaxima = 0;

            for (int i = 0; i < n; i++)
            {
                p = contour[i];
                gray = gradientImage[p.X, p.Y];
                isMaximum = true;

                for (int j = 0; j < 8; j++)
                {
                    x = p.X + ix[j];
                    y = p.Y + iy[j];
                    // Only a strictly greater neighbour value rules a point out, so ties keep it a
                    // maximum.
                    if (!backgroundPoints.Contains(new Point(x, y)) && gradientImage[x, y] > gray)
                    {
                        isMaximum = false;
                        break;
                    }
                }

                if (isMaximum)
                    numberOfMaxima++;
            }
            // numberOfMaxima is a double and never exceeds n, so the result is a fraction from 0
            // to 1. For example, 3 maxima on 4 points give 0.75.
            return numberOfMaxima / n;
        }
    }
}
