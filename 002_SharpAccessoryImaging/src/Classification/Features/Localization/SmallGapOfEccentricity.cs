using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Localization
{
    /// <summary>
    /// Denotes the small gap of an <see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/>'s <see cref="Segmentation.Eccentricity"/>.
    /// </summary>
    public sealed class SmallGapOfEccentricity : Feature
    {
        /// <summary>
        /// Every instance is stored under this name. The Eccentricity constructor reads SmallGap
        /// once, so the feature does not follow later changes to e.
        /// </summary>
        private const string NAME = "SmallGapOfEccentricity";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SmallGapOfEccentricity"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public SmallGapOfEccentricity(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmallGapOfEccentricity"/> class.
        /// </summary>
        /// <param name="e">The <see cref="Segmentation.Eccentricity"/> for which to calculate the value of the feature.</param>
        public SmallGapOfEccentricity(Eccentricity e)
            : base(NAME, e.SmallGap)
        {
        }
    }
}
