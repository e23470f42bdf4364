/*
 * Stores a convex hull's length as a feature under a fixed name, from a raw value or from
 * ConvexHullProperties.Length.
 */
using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Size
{
	public sealed class LengthOfConvexHull : Feature
	{
		/// <summary>
		/// Fixed feature name, so a FeatureCollection holds at most one feature of this kind.
		/// </summary>
		private const string NAME = "LengthOfConvexHull";
		//---------------------------------------------------------------------
		public LengthOfConvexHull(double value) : base(NAME, value) {}
		//---------------------------------------------------------------------
		public LengthOfConvexHull(ConvexHullProperties p) : base(NAME, p.Length) {}
		//---------------------------------------------------------------------
	}
}
