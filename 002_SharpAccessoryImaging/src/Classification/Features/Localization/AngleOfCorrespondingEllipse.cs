using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Localization
{
    /// <summary>
    /// Denotes the angle of the corresponding ellipse of an <see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/>.
    /// </summary>
    public sealed class AngleOfCorrespondingEllipse : Feature
    {
        /// <summary>
        /// All instances share this name. When built from a CorrespondingEllipse, its Angle is read
        /// once at construction and later changes to the ellipse are not seen.
        /// </summary>
        private const string NAME = "AngleOfCorrespondingEllipse";

        /// <summary>
        /// Initializes a new instance of the <see cref="AngleOfCorrespondingEllipse"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public AngleOfCorrespondingEllipse(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AngleOfCorrespondingEllipse"/> class.
        /// </summary>
        /// <param name="e">The <see cref="Segmentation.CorrespondingEllipse"/> for which to calculate the value of the feature.</param>
        public AngleOfCorrespondingEllipse(CorrespondingEllipse e)
            : base(NAME, e.Angle)
        {
        }
    }
}
