/*
 * Stores a contour's length as a feature under a fixed name, from a raw value or from
 * ContourProperties.Length.
 */
using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Size
{
	public sealed class LengthOfContour : Feature
	{
		/// <summary>
		/// Fixed feature name, so a FeatureCollection holds at most one feature of this kind.
		/// </summary>
		private const string NAME = "LengthOfContour";
		//---------------------------------------------------------------------
		public LengthOfContour(double value) : base(NAME, value){}
		//---------------------------------------------------------------------
		public LengthOfContour(ContourProperties p) : base(NAME, p.Length) {}
		//---------------------------------------------------------------------
	}
}
