using System.Collections.Generic;
using System.Drawing;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents a depth point on a ConcaveContourSegment.
	/// </summary>
	public class ConcaveContourPoint
	{
		private ConcaveContourSegment segment;
		private double depth;
		private int index;
		private int x;
		private int y;

		/// <summary>
		/// Gets the ConcaveContourSegment object this point belongs to.
		/// </summary>
		/// <value>
		/// The ConcaveContourSegment the point belongs to.
		/// </value>
		public ConcaveContourSegment Segment
		{
			get { return this.segment; }
		}

		/// <summary>
		/// Gets the index of the point on the contour.
		/// </summary>
		/// <value>
		/// The position of this point on its contour.
		/// </value>
		public int Index
		{
			get { return this.index; }
		}

		/// <summary>
		/// Gets the X-position of this point.
		/// </summary>
		/// <value>
		/// The X-position of this point.
		/// </value>
		public int X
		{
			get { return this.x; }
		}

		/// <summary>
		/// Gets the Y-position of this point.
		/// </summary>
		/// <value>
		/// The Y-position of this point.
		/// </value>
		public int Y
		{
			get { return this.y; }
		}

		/// <summary>
		/// Gets the depth of this point.
		/// </summary>
		/// <value>
		/// The distance to the segment approximation line.
		/// </value>
		public double Depth
		{
			get { return this.depth; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConcaveContourPoint"/> class.
		/// </summary>
		/// <param name="segment">The segment this point belongs to.</param>
		/// <param name="index">The index of the point on the contour.</param>
		/// <param name="x">The X-position.</param>
		/// <param name="y">The Y-position.</param>
		/// <param name="depth">The distance to the segment approximation line.</param>
		public ConcaveContourPoint(ConcaveContourSegment segment, int index, int x, int y, double depth)
		{
			// A point always belongs to a segment. A null segment is rejected before any field is
			// set.
			Accessory.EnsureNotNull("segment", segment);

			this.segment = segment;
			this.index = index;
			// Depth is stored exactly as given; its sign and range are not checked here.
			this.depth = depth;
			this.y = y;
			this.x = x;
		}

		/// <summary>
		/// Finds depth point candidates of a given contour.
		/// </summary>
		/// <param name="contour">The contour.</param>
		/// <returns>An array of depth point candidates of the specified contour.</returns>
		public static ConcaveContourPoint[] FindAll(Contour contour)
		{
			Accessory.EnsureNotNull("contour", contour);

			// Points are gathered segment by segment, in the order ConcaveContourSegment.FindAll
			// returns the segments. A contour without concave segments yields an empty array.
			ConcaveContourSegment[] segments = ConcaveContourSegment.FindAll(contour);
			List<ConcaveContourPoint> list = new List<ConcaveContourPoint>();

			for (int i = 0; i < segments.Length; i++)
			{
				list.AddRange(segments[i].GetPoints());
			}

			return list.ToArray();
		}

		/// <summary>
		/// Gets a point representation of this depth point.
		/// </summary>
		/// <returns>A point representation of this depth point.</returns>
		public Point ToPoint()
		{
			return new Point(this.x, this.y);
		}

		/// <summary>
		/// Converts this ConcaveContourPoint into a user-readable string.
		/// </summary>
		/// <returns>A user-readable string.</returns>
		public override string ToString()
		{
			return "{Index=" + this.index + ", X=" + this.x + ", Y=" + this.y + ", Depth=" + this.depth + "}";
		}
	}
}
