using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Shape
{
    /// <summary>
    /// Denotes the convexity of an <see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/>'s <see cref="SharpAccessory.Imaging.Segmentation.Contour"/>.
    /// </summary>
    public sealed class ConvexityOfContour : Feature
    {
        /// <summary>
        /// Every instance is stored under this name. The ContourProperties constructor reads
        /// Convexity once, so the feature does not follow later changes to p.
        /// </summary>
        private const string NAME = "ConvexityOfContour";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ConvexityOfContour"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public ConvexityOfContour(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConvexityOfContour"/> class.
        /// </summary>
        /// <param name="p">The <see cref="Segmentation.ContourProperties"/> for which to calculate the value of the feature.</param>
        public ConvexityOfContour(ContourProperties p)
            : base(NAME, p.Convexity)
        {
        }
    }
}
