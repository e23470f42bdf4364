using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Classification.Features.Localization
{
    /// <summary>
    /// Represents the portion of an <see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/>'s <see cref="SharpAccessory.Imaging.Segmentation.Contour"/> that touches another instance of the given <see cref="Class"/>.
    /// </summary>
    public sealed class BorderTo : Feature
    {
        /// <summary>
        /// GetName adds the class name to this, so one object can carry a separate BorderTo feature
        /// for each class.
        /// </summary>
        private const string NAME = "BorderTo";
        private Class cls;

        /// <summary>
        /// Gets the <see cref="Class"/>.
        /// </summary>
        /// <value>The <see cref="Class"/>.</value>
        public Class Class
        {
            get { return cls; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BorderTo"/> class.
        /// </summary>
        /// <param name="cls">The <see cref="Class"/>.</param>
        /// <param name="value">The value of the feature.</param>
        public BorderTo(Class cls, double value) 
            : base(GetName(cls), value)
        {
            this.cls = cls;
        }

        /// <summary>
        /// Processes the given <see cref="ObjectLayer"/>.
        /// </summary>
        /// <param name="cls">The <see cref="Class"/>.</param>
        /// <param name="layer">The <see cref="ObjectLayer"/> to process.</param>
        public static void ProcessLayer(Class cls, ObjectLayer layer)
        {
            // cls is not checked. A null class is accepted and named "<null>".
            Accessory.EnsureNotNull("layer", layer);

            Parallel.For(0, layer.Objects.Count, i =>
            {
                var obj = layer.Objects[i];
                var val = GetValue(cls, obj);
                obj.Features.Add(new BorderTo(cls, val));
            });
        }

        /// <summary>
        /// Gets the value of the <see cref="BorderTo"/> feature for the given <see cref="ImageObject"/>.
        /// </summary>
        /// <param name="cls">The <see cref="Class"/>.</param>
        /// <param name="imageObject">The <see cref="ImageObject"/> to process.</param>
        /// <returns>The value of the <see cref="BorderTo"/> feature.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="imageObject"/> is <c>null</c>.</exception>
        /// <exception cref="System.InvalidOperationException">If <paramref name="imageObject"/> is not assigned to a <see cref="ObjectLayer"/>.</exception>
        public static double GetValue(Class cls, ImageObject imageObject)
        {
            Accessory.EnsureNotNull("imageObject", imageObject);
            // This must pass before Layer is read below, which supplies the id map and the object
            // list.
            imageObject.EnsureAssignedToLayer();

            int n;
            uint id;
            bool foundNeighbour;

            // Allocated once and refilled for each contour pixel with its four direct neighbours:
            // right, down, left and up. Diagonals are not tested.
            int[] dx = new int[4];
            int[] dy = new int[4];

            uint objId = imageObject.Id;
            n = imageObject.Contour.Length;
            int noItems = 0;

            for (int i = 0; i < n; i++)
            {
                var p = imageObject.Contour[i];

                dx[0] = p.X + 1;
                dy[0] = p.Y;

                dx[1] = p.X;
                dy[1] = p.Y + 1;

                dx[2] = p.X - 1;
                dy[2] = p.Y;

                dx[3] = p.X;
                dy[3] = p.Y - 1;

                foundNeighbour = false;

                for (int j = 0; j < 4; j++)
                {
                    id = imageObject.Layer.Map[dx[j], dy[j]];

                    // Id 0 and the object's own id are skipped, so only another object of class
                    // cls counts.
                    if (id != 0 && id != objId && imageObject.Layer.Objects.GetObjectById(id).Class == cls)
                    {
                        foundNeighbour = true;
                        break;
                    }
                }

                // A pixel counts once even when several of its neighbours match.
                if (foundNeighbour)
                    noItems++;
            }

            // The result is a count of contour pixels, not a ratio. RelativeBorderTo divides it by
            // the contour length.
            return noItems;
        }

        private static string GetName(Class cls)
        {
            string clsName;
            if (cls == null)
                clsName = "<null>";
            else
                clsName = cls.Name;

            // For a class named "Stroma" this gives "BorderTo(Stroma)".
            return NAME + "(" + clsName + ")";
        }
    }
}
