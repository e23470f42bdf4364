/*
 * Stores a contour's area as a feature under a fixed name, from a raw value or from
 * ContourProperties.Area.
 */
using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Size
{
	public sealed class AreaOfContour : Feature
	{
		/// <summary>
		/// Fixed feature name, so a FeatureCollection holds at most one feature of this kind.
		/// </summary>
		private const string NAME = "AreaOfContour";
		//---------------------------------------------------------------------
		public AreaOfContour(double value) : base(NAME, value) {}
		//---------------------------------------------------------------------
		public AreaOfContour(ContourProperties p) : base(NAME, p.Area) {}
		//---------------------------------------------------------------------
	}
}
