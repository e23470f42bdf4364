using System.Drawing;

using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Classification.Features.Size
{
    /// <summary>
    /// Represents the number of Object pixels.
    /// </summary>
    public sealed class ObjectPixels : Feature
    {
        private const string NAME = "ObjectPixels";

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectPixels"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public ObjectPixels(double value)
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

            // Each iteration adds only to its own object's Features, so the iterations do not
            // share a feature list.
            Parallel.For(0, layer.Objects.Count, i =>
                {
                    var obj = layer.Objects[i];
                    var val = GetValue(obj);

                    obj.Features.Add(new ObjectPixels(val));
                });
        }

        /// <summary>
        /// Gets the value of the <see cref="ObjectPixels"/> feature for the given <see cref="ImageObject"/>.
        /// </summary>
        /// <param name="imageObject">The <see cref="ImageObject"/> to process.</param>
        /// <returns>The value of the <see cref="ObjectPixels"/> feature.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="imageObject"/> is <c>null</c>.</exception>
        /// <exception cref="System.InvalidOperationException">If <paramref name="imageObject"/> is not assigned to a <see cref="ObjectLayer"/>.</exception>
        public static double GetValue(ImageObject imageObject)
        {
            Accessory.EnsureNotNull("imageObject", imageObject);
            // This must pass before Layer is read below.
            imageObject.EnsureAssignedToLayer();

            var bbox = imageObject.Contour.FindBoundingBox();
            int xMin, xMax, yMax;

            yMax = bbox.Bottom;
            xMax = bbox.Right;

            int yMin = bbox.Y;
            xMin = bbox.X;

            int sum = 0;
            var layer = imageObject.Layer;
            var map = layer.Map;
            uint id = imageObject.Id;

            // Counts only pixels with the object's id in the half-open box from (X, Y) to (Right -
            // 1, Bottom - 1). Pixels of other objects in the box are ignored, and the count is 0
            // if none match.
            for (int j = yMin; j < yMax; j++)
                for (int i = xMin; i < xMax; i++)
                    if(map[i, j] == id)
                        sum++;

            // The int count is returned as a double.
            return sum;
        }
    }
}
