using System.Drawing;

using SharpAccessory.Imaging.Filters;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Classification.Features.Size
{
    /// <summary>
    /// Denotes the maximum distance of an <see cref="ImageObject"/> to its closest border.
    /// </summary>
    public sealed class MaximumDistanceToBorder : Feature
    {
        private const string NAME = "MaximumDistanceToBorder";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MaximumDistanceToBorder"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public MaximumDistanceToBorder(double value)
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

            // One distance map covers the whole layer and serves all objects. The second overload
            // accepts a map computed earlier.
            var distanceMap = (new DistanceTransformation()).Execute(layer);
            ProcessLayer(layer, distanceMap);
        }

        /// <summary>
        /// Processes the given <see cref="ObjectLayer"/> with a precomputed distance map.
        /// </summary>
        /// <param name="layer">The <see cref="ObjectLayer"/> to process.</param>
        /// <param name="distanceMap">The precomputed distance map.</param>
        public static void ProcessLayer(ObjectLayer layer, double[,] distanceMap)
        {
            Accessory.EnsureNotNull("layer", layer);

            Parallel.For(0, layer.Objects.Count, i =>
                {
                    var obj = layer.Objects[i];
                    var val = GetValue(obj, distanceMap);
                    obj.Features.Add(new MaximumDistanceToBorder(val));
                });
        }

        public static double GetValue(ImageObject imageObject, double[,] distanceMap)
        {
            Accessory.EnsureNotNull("imageObject", imageObject);
            Accessory.EnsureNotNull("distanceMap", distanceMap);
            // This must pass before Layer is read below.
            imageObject.EnsureAssignedToLayer();

            var bbox = imageObject.Contour.FindBoundingBox();
            int xMin, xMax, yMax;
            
            yMax = bbox.Bottom;
            xMax = bbox.Right;
            
            int yMin = bbox.Y;
            xMin = bbox.X;

            // Stays -1 when no pixel in the box has the object's id.
            double max = -1;
            double dist;
            var layer = imageObject.Layer;
            var map = layer.Map;
            uint id = imageObject.Id;

            // Rectangle.Bottom and Right are Y + Height and X + Width, so the loops cover X to
            // Right - 1 and Y to Bottom - 1.
            for (int j = yMin; j < yMax; j++)
            {
                for (int i = xMin; i < xMax; i++)
                {
                    // Pixels of other objects inside the bounding box have other ids and are
                    // skipped.
                    if (map[i, j] == id)
                    {
                        dist = distanceMap[i, j];
                        if (dist > max)
                            max = dist;
                    }
                }
            }

            return max;
        }
    }
}
