using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Classification.Features.Localization
{
    /// <summary>
    /// Denotes the ratio between the feature <see cref="Localization.BorderTo"/> and the length of the <see cref="Contour"/> of an <see cref="ImageObject"/>.
    /// </summary>
    public sealed class RelativeBorderTo : Feature
    {
        private const string NAME = "RelativeBorderTo";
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
        /// Initializes a new instance of the <see cref="RelativeBorderTo"/> class.
        /// </summary>
        /// <param name="cls">The <see cref="Class"/>.</param>
        /// <param name="value">The value of the feature.</param>
        public RelativeBorderTo(Class cls, double value)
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
            // cls is not checked, and a null class is named "<null>".
            Accessory.EnsureNotNull("layer", layer);

            Parallel.For(0, layer.Objects.Count, i =>
            {
                var obj = layer.Objects[i];
                var val = GetValue(cls, obj);
                obj.Features.Add(new RelativeBorderTo(cls, val));
            });
        }

        public static double GetValue(Class cls, ImageObject imageObject)
        {
            // BorderTo returns a double, so this is a floating-point ratio. For example, 12
            // touching pixels on a contour of 48 give 0.25. An empty contour gives 0 / 0, which is
            // NaN. A null imageObject fails inside BorderTo.GetValue before Contour is read.
            return BorderTo.GetValue(cls, imageObject) / imageObject.Contour.Length;
        }

        private static string GetName(Class cls)
        {
            string clsName;
            if (cls == null)
                clsName = "<null>";
            else
                clsName = cls.Name;

            return NAME + "(" + clsName + ")";
        }
    }
}
