using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Localization
{
    /// <summary>
    /// Denotes the large gap of an <see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/>'s <see cref="Segmentation.Eccentricity"/>.
    /// </summary>
    public sealed class LargeGapOfEccentricity : Feature
    {
        /// <summary>
        /// Every instance is stored under this name. The Eccentricity constructor reads LargeGap
        /// once, so the feature does not follow later changes to e.
        /// </summary>
        private const string NAME = "LargeGapOfEccentricity";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="LargeGapOfEccentricity"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public LargeGapOfEccentricity(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LargeGapOfEccentricity"/> class.
        /// </summary>
        /// <param name="e">The <see cref="Segmentation.Eccentricity"/> for which to calculate the value of the feature.</param>
        public LargeGapOfEccentricity(Eccentricity e)
            : base(NAME, e.LargeGap)
        {
        }
    }
}
