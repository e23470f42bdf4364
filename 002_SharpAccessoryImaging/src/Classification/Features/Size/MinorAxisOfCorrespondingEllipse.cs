using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Size
{
    /// <summary>
    /// Denotes the minor axis of the corresponding ellipse of an <see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/>.
    /// </summary>
    public sealed class MinorAxisOfCorrespondingEllipse : Feature
    {
        /// <summary>
        /// Every instance is stored under this name. The CorrespondingEllipse constructor reads
        /// MinorAxis once, so the feature does not follow later changes to the ellipse.
        /// </summary>
        private const string NAME = "MinorAxisOfCorrespondingEllipse";

        /// <summary>
        /// Initializes a new instance of the <see cref="MinorAxisOfCorrespondingEllipse"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public MinorAxisOfCorrespondingEllipse(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MinorAxisOfCorrespondingEllipse"/> class.
        /// </summary>
        /// <param name="e">The <see cref="Segmentation.CorrespondingEllipse"/> for which to calculate the value of the feature.</param>
        public MinorAxisOfCorrespondingEllipse(CorrespondingEllipse e)
            : base(NAME, e.MinorAxis)
        {
        }
    }
}
