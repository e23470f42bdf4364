using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Shape
{
    /// <summary>
    /// Denotes the aspect ratio of the corresponding ellipse of an <see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/>.
    /// </summary>
    public sealed class AspectRatioOfCorrespondingEllipse : Feature
    {
        /// <summary>
        /// Every instance is stored under this name. The CorrespondingEllipse constructor reads
        /// AspectRatio once, so the feature does not follow later changes to the ellipse.
        /// </summary>
        private const string NAME = "AspectRatioOfCorrespondingEllipse";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AspectRatioOfCorrespondingEllipse"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public AspectRatioOfCorrespondingEllipse(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AspectRatioOfCorrespondingEllipse"/> class.
        /// </summary>
        /// <param name="e">The <see cref="Segmentation.CorrespondingEllipse"/> for which to calculate the value of the feature.</param>
        public AspectRatioOfCorrespondingEllipse(CorrespondingEllipse e)
            : base(NAME, e.AspectRatio)
        {
        }
    }
}
