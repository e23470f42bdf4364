/*
 * Stores a convex hull's area as a feature under a fixed name, from a raw value or from
 * ConvexHullProperties.Area.
 */
using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Size
{
	public sealed class AreaOfConvexHull : Feature
	{
		/// <summary>
		/// Fixed feature name, so a FeatureCollection holds at most one feature of this kind.
		/// </summary>
		private const string NAME = "AreaOfConvexHull";
		//---------------------------------------------------------------------
		public AreaOfConvexHull(double value) : base(NAME, value) {}
		//---------------------------------------------------------------------
		public AreaOfConvexHull(ConvexHullProperties p) : base(NAME, p.Area) {}
		//---------------------------------------------------------------------
	}
}
