using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Shape
{
    /// <summary>
    /// Denotes the form factor of an <see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/>'s <see cref="SharpAccessory.Imaging.Segmentation.ConvexHull"/>.
    /// </summary>
    public sealed class FormFactorOfConvexHull : Feature
    {
        /// <summary>
        /// Every instance is stored under this name. The ConvexHullProperties constructor reads
        /// FormFactor once, so the feature does not follow later changes to p.
        /// </summary>
        private const string NAME = "FormFactorOfConvexHull";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FormFactorOfConvexHull"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public FormFactorOfConvexHull(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormFactorOfConvexHull"/> class.
        /// </summary>
        /// <param name="p">The <see cref="Segmentation.ConvexHullProperties"/> for which to calculate the value of the feature.</param>
        public FormFactorOfConvexHull(ConvexHullProperties p)
            : base(NAME, p.FormFactor)
        {
        }
    }
}
