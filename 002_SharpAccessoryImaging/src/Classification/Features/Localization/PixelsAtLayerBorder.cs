using System.Drawing;

using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Classification.Features.Localization
{
    /// <summary>
    /// Represents the number of pixels of an <see cref="ImageObject"/> which are at the border of the corresponding <see cref="ObjectLayer"/>.
    /// </summary>
    public sealed class PixelsAtLayerBorder : Feature
    {
        private const string NAME = "PixelsAtLayerBorder";

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelsAtLayerBorder"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public PixelsAtLayerBorder(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Processes the given <see cref="ObjectLayer"/>.
        /// </summary>
        /// <param name="layer">The <see cref="ObjectLayer"/> to process.</param>
        public static void ProcessLayer(ObjectLayer layer)
        {
            Accessory.EnsureNotNull("layer", layer);

            // The size is read once outside the loop and shared by all iterations.
            int layerHeight = layer.Map.Height;
            int layerWidth = layer.Map.Width;

            Parallel.For(0, layer.Objects.Count, i =>
            {
                var obj = layer.Objects[i];
                var val = GetValue(obj.Contour, layerWidth, layerHeight);
                obj.Features.Add(new PixelsAtLayerBorder(val));
            });
        }

        /// <summary>
        /// Gets the value of the <see cref="PixelsAtLayerBorder"/> feature for the given <see cref="Contour"/>.
        /// </summary>
        /// <param name="contour">The <see cref="Contour"/> to process.</param>
        /// <param name="width">The width of the <see cref="ObjectLayer" />.</param>
        /// <param name="height">The height of the <see cref="ObjectLayer" />.</param>
        /// <returns>The value of the <see cref="PixelsAtLayerBorder"/> feature.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="contour"/> is <c>null</c>.</exception>
        public static double GetValue(Contour contour, int width, int height)
        {
            Accessory.EnsureNotNull("contour", contour);

            double noOnBorder;
            int n;
            Point p;

            n = contour.Length;
            // Turns the sizes into the last valid indices. For a width of 100, a pixel at X = 99
            // lies on the right edge. The parameters are copies, so the caller's values are
            // unchanged.
            height--;
            width--;
            noOnBorder = 0;

            for (int i = 0; i < n; i++)
            {
                p = contour[i];
                // A corner pixel matches two tests but is counted only once. An empty contour
                // gives 0.
                if (p.X == 0 || p.Y == 0 || p.X == width || p.Y == height)
                    noOnBorder++;
            }
            return noOnBorder;
        }
    }
}
