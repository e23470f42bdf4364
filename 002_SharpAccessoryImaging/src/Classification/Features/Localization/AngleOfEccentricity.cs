using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Localization
{
    /// <summary>
    /// Denotes the angle of an <see cref="SharpAccessory.Imaging.Segmentation.ImageObject"/>'s <see cref="Segmentation.Eccentricity"/>.
    /// </summary>
    public sealed class AngleOfEccentricity : Feature
    {
        /// <summary>
        /// Every instance is stored under this name. The Eccentricity constructor reads Angle once,
        /// so the feature keeps that value even if e changes later.
        /// </summary>
        private const string NAME = "AngleOfEccentricity";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AngleOfEccentricity"/> class.
        /// </summary>
        /// <param name="value">The value of the feature.</param>
        public AngleOfEccentricity(double value)
            : base(NAME, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AngleOfEccentricity"/> class.
        /// </summary>
        /// <param name="e">The <see cref="Segmentation.Eccentricity"/> for which to calculate the value of the feature.</param>
        public AngleOfEccentricity(Eccentricity e)
            : base(NAME, e.Angle)
        {
        }
    }
}
