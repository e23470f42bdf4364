/*
 * Stores the major axis of a CorrespondingEllipse as a feature under a fixed name, or takes a raw
 * value for it.
 */
using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Classification.Features.Size
{
	public sealed class MajorAxisOfCorrespondingEllipse : Feature
	{
		/// <summary>
		/// Fixed feature name, so a FeatureCollection holds at most one feature of this kind.
		/// </summary>
		private const string NAME = "MajorAxisOfCorrespondingEllipse";
		//---------------------------------------------------------------------
		public MajorAxisOfCorrespondingEllipse(double value) : base(NAME, value) {}
		//---------------------------------------------------------------------
		public MajorAxisOfCorrespondingEllipse(CorrespondingEllipse e) : base(NAME, e.MajorAxis) {}
		//---------------------------------------------------------------------
	}
}
