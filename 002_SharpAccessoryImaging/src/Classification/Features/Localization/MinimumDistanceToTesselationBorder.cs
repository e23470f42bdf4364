using System.Drawing;

using SharpAccessory.Imaging.Filters;
using SharpAccessory.Imaging.Networking;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Classification.Features.Localization
{
    /// <summary>
    /// Denotes the minimum distance of an <see cref="ImageObject"/> to the border of its Voronoi tesselation.
    /// </summary>
    public sealed class MinimumDistanceToTesselationBorder : Feature
    {
        private const string NAME = "MinimumDistanceToTesselationBorder";

        /// <summary>
        /// Initializes a new instance of the <see cref="MinimumDistanceToTesselationBorder"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public MinimumDistanceToTesselationBorder(double value)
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

            double[,] distanceMap;
            // The tesselation map is built first, and the distance transformation then runs on
            // that map rather than on the layer itself.
            IMap map = (new VoronoiTesselation()).GetTesselationMap(layer);
            distanceMap = (new DistanceTransformation()).Execute(map);
            // Callers holding a precomputed map can call the second overload directly and skip
            // both steps.
            ProcessLayer(layer, distanceMap);
        }

        /// <summary>
        /// Processes the given <see cref="ObjectLayer"/> with a precomputed and id-mapped feature array.
        /// </summary>
        /// <param name="layer">The <see cref="ObjectLayer"/> to process.</param>
        /// <param name="distanceMapOfTesselation">The precomputed id-mapped distance map of the tesselation.</param>
        public static void ProcessLayer(ObjectLayer layer, double[,] distanceMapOfTesselation)
        {
            Accessory.EnsureNotNull("layer", layer);

            // All iterations share the same distance map, and each one adds only to its own
            // object's Features.
            Parallel.For(0, layer.Objects.Count, i =>
                {
                    var obj = layer.Objects[i];
                    var val = GetValue(obj.Contour, distanceMapOfTesselation);
                    obj.Features.Add(new MinimumDistanceToTesselationBorder(val));
                });
        }

        /// <summary>
        /// Gets the value of the feature for a given <see cref="ImageObject"/> using a precomputed and id-mapped feature array.
        /// </summary>
        /// <param name="contour">The <see cref="Contour"/> to check.</param>
        /// <param name="distanceMapOfTesselation">The precomputed id-mapped distance map of the tesselation.</param>
        /// <returns>The value of the feature for the given <see cref="ImageObject"/>.</returns>
        public static double GetValue(Contour contour, double[,] distanceMapOfTesselation)
        {
            Accessory.EnsureNotNull("contour", contour);
            Accessory.EnsureNotNull("distanceMapOfTesselation", distanceMapOfTesselation);

            double minVal, currentVal;
            int n;
            Point p;

            n = contour.Length;
            // An empty contour yields NaN. Otherwise double.MaxValue is replaced by the first
            // pixel's value.
            if (n == 0) return double.NaN;
            minVal = double.MaxValue;

            for (int i = 0; i < n; i++)
            {
                p = contour[i];
                // The map is indexed [x, y], so its first dimension runs along the layer width.
                currentVal = distanceMapOfTesselation[p.X, p.Y];
                if (currentVal < minVal)
                    minVal = currentVal;
            }
            return minVal;
        }
    }
}
