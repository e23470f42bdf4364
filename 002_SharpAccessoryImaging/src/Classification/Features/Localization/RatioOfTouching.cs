using SharpAccessory.Imaging.Networking;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Classification.Features.Localization
{
    /// <summary>
    /// Represents the relative quantity of touching objects of an <see cref="ImageObject"/>.
    /// </summary>
    public sealed class RatioOfTouching : Feature
    {
        private const string NAME = "RatioOfTouching";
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
        /// Initializes a new instance of the <see cref="RatioOfTouching"/> class.
        /// </summary>
        /// <param name="cls">The <see cref="Class"/>.</param>
        /// <param name="value">The value of the feature.</param>
        public RatioOfTouching(Class cls, double value)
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
            Accessory.EnsureNotNull("layer", layer);

            // The layer is passed as both arguments. RatioOfNeighbouring builds its network from
            // the single layer instead.
            var network = new ObjectNetwork(layer, layer);
            ProcessLayer(cls, network);
        }

        /// <summary>
        /// Processes the <see cref="ObjectLayer"/> associated with the specified <see cref="ObjectNetwork"/>.
        /// </summary>
        /// <param name="cls">The <see cref="Class"/>.</param>
        /// <param name="network">The <see cref="ObjectNetwork"/> to process.</param>
        public static void ProcessLayer(Class cls, ObjectNetwork network)
        {
            Accessory.EnsureNotNull("network", network);

            // Objects are handled in parallel, and each iteration writes only to its own object's
            // features.
            Parallel.For(0, network.Layer.Objects.Count, i =>
                {
                    var obj = network.Layer.Objects[i];
                    var val = GetValue(cls, network.Neighbourhood[obj]);
                    obj.Features.Add(new RatioOfTouching(cls, val));
                });
        }

        /// <summary>
        /// Gets the value of the <see cref="RatioOfTouching"/> feature for the given <see cref="ObjectNeighbourhood"/>.
        /// </summary>
        /// <param name="cls">The <see cref="Class"/>.</param>
        /// <param name="neighbourhood">The <see cref="ObjectNeighbourhood"/> to process.</param>
        /// <returns>The value of the <see cref="RatioOfTouching"/> feature.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="neighbourhood"/> is <c>null</c>.</exception>
        /// <exception cref="System.InvalidOperationException">If <paramref name="neighbourhood"/> is not assigned to a <see cref="ObjectNetwork"/>.</exception>
        public static double GetValue(Class cls, ObjectNeighbourhood neighbourhood)
        {
            Accessory.EnsureNotNull("neighbourhood", neighbourhood);

            // cls may be null and is compared with each neighbour's Class as given.
            int noItems = 0;
            for (int i = 0; i < neighbourhood.Neighbours.Count; i++)
                if(neighbourhood.Neighbours[i].Class == cls)
                    noItems++;
            
            // An object without neighbours gets 0, not 0/0.
            if (neighbourhood.Neighbours.Count == 0)
                return 0;

            // This is the share of neighbours whose class matches: 1 of 4 gives 0.25.
            return 1.0 * noItems / neighbourhood.Neighbours.Count;
        }

        private static string GetName(Class cls)
        {
            string clsName;
            if (cls == null)
                clsName = "<null>";
            else
                clsName = cls.Name;

            // Including the class name lets one object carry this feature for several classes. The
            // same class twice on one object collides in FeatureCollection.
            return NAME + "(" + clsName + ")";
        }
    }
}
