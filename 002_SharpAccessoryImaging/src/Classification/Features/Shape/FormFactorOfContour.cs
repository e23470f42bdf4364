using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Shape
{
    /// <summary>
    /// Denotes the form factor of an <see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/>'s <see cref="SharpAccessory.Imaging.Segmentation.Contour"/>.
    /// </summary>
    public sealed class FormFactorOfContour : Feature
    {
        /// <summary>
        /// Every instance is stored under this name. The ContourProperties constructor reads
        /// FormFactor once, so the feature does not follow later changes to p.
        /// </summary>
        private const string NAME = "FormFactorOfContour";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FormFactorOfContour"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public FormFactorOfContour(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormFactorOfContour"/> class.
        /// </summary>
        /// <param name="p">The <see cref="Segmentation.ContourProperties"/> for which to calculate the value of the feature.</param>
        public FormFactorOfContour(ContourProperties p)
            : base(NAME, p.FormFactor)
        {
        }
    }
}
