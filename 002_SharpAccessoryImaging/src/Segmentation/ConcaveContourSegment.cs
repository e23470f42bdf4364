using System.Collections.Generic;
using System.Drawing;
using SharpAccessory.Math;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents a segment of a contour determined by its convex hull.
	/// </summary>
	public class ConcaveContourSegment
	{
		private Contour contour;
		private double depth;
		private double angle;
		private int center;
		private int start;
		private int end;

		/// <summary>
		/// Gets the contour this segment belongs to.
		/// </summary>
		/// <value>
		/// The Contour object this segment belongs to.
		/// </value>
		public Contour Contour
		{
			get { return this.contour; }
		}

		/// <summary>
		/// Gets the start approximation position.
		/// </summary>
		/// <value>
		/// The start approximation position.
		/// </value>
		public int Start
		{
			get { return this.start; }
		}

		/// <summary>
		/// Gets the end approximation position.
		/// </summary>
		/// <value>
		/// The end approximation position.
		/// </value>
		public int End
		{
			get { return this.end; }
		}

		/// <summary>
		/// Gets the center depth point position.
		/// </summary>
		/// <value>
		/// The center depth point position.
		/// </value>
		public int Center
		{
			get { return this.center; }
		}

		/// <summary>
		/// Gets the maximal depth of this concave segment.
		/// </summary>
		/// <value>
		/// The distance from the center point the the approximation line.
		/// </value>
		public double Depth
		{
			get { return this.depth; }
		}

		/// <summary>
		/// Gets the angle of the approximation line to the positive Y-Axis.
		/// </summary>
		/// <value>
		/// The angle of the approximation line to the positive Y-Axis.
		/// </value>
		public double Angle
		{
			get { return this.angle; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConcaveContourSegment"/> class.
		/// </summary>
		/// <param name="contour">The contour this segment belongs to.</param>
		/// <param name="start">The start approximation position.</param>
		/// <param name="end">The end approximation position.</param>
		/// <param name="center">The center depth point position.</param>
		/// <param name="depth">The maximal depth.</param>
		/// <param name="angle">The angle of the approximation line.</param>
		public ConcaveContourSegment(Contour contour, int start, int end, int center, double depth, double angle)
		{
			Accessory.EnsureNotNull("contour", contour);

			this.contour = contour;
			this.center = center;
			this.start = start;
			this.depth = depth;
			this.angle = angle;
			this.end = end;
		}

		/// <summary>
		/// Finds all concave contour segments.
		/// </summary>
		/// <param name="contour">The contour.</param>
		/// <returns>An array of concave contour segments.</returns>
		public static ConcaveContourSegment[] FindAll(Contour contour)
		{
			Accessory.EnsureNotNull("contour", contour);

			List<ConcaveContourSegment> segments;
			ConcaveContourSegment sgmnt;
			List<Point> cHullPoints;		// convex hull points
			List<int> cHullPointIndices;	// convex hull point indices
			int length;						// contour length
			ConvexHull cHull;				// convex hull
			double cHullAngle;				// convex hull approximation angle
			double depth;                   // depth of the concave segment
			int centerIndex;                // index of the contour deepest point
			int nextIndex;                  // next index on the convex hull point list
			int n;							// number of contour points between start and end

			cHull = ConvexHull.FromContour(contour);
			segments = new List<ConcaveContourSegment>();
			cHullPoints = new List<Point>();
			cHullPointIndices = new List<int>();

			length = contour.Length;
			for (int i = 0; i < length; i++)
			{
				Point pc = contour[i];

				// Only contour points that the hull reports as contained are kept. They stay in
				// contour order, so each consecutive pair bounds one stretch of contour.
				if (cHull.Contains(pc))
				{
					cHullPointIndices.Add(i);
					cHullPoints.Add(pc);
				}
			}

			int count = cHullPoints.Count;
			for (int i = 0; i < count; i++)
			{
				// The last hull point pairs with the first, which closes the loop. With no hull
				// points the loop never runs and no segment is returned.
				nextIndex = (i + 1 + count) % count;
				int end = cHullPointIndices[nextIndex];
				Point pEnd = cHullPoints[nextIndex];
				int start = cHullPointIndices[i];
				Point pStart = cHullPoints[i];

				cHullAngle = Geometry.GetAngle(pStart, pEnd);
				// The hull line's angle is turned by a quarter turn. Anything above PI is then
				// shifted down by 2 * PI, so 5PI/4 becomes -3PI/4.
				cHullAngle += System.Math.PI / 2;

				if (cHullAngle > System.Math.PI)
				{ cHullAngle = -2 * System.Math.PI + cHullAngle; }

				// n counts the contour points strictly between start and end and wraps past the
				// end of the contour. With length 10, start 8 and end 2, n = 10 - 8 + 2 - 1 = 3
				// (indices 9, 0 and 1).
				if (end < start)
				{ n = length - start + end - 1; }
				else
				{ n = end - start - 1; }

				// If n is 0, depth stays -1 and no segment is created.
				centerIndex = -1;
				depth = -1;

				for (int j = 0; j < n; j++)
				{
					nextIndex = (start + j + 1 + length) % length;
					double height = Geometry.GetHeight(pStart, pEnd, contour[nextIndex]);
					if (height > depth) //find max Displacement
					{
						centerIndex = nextIndex;
						depth = height;
					}
				}

				// A stretch becomes a segment only if some point lies at a positive height from
				// the hull line.
				if (depth > 0)
				{
					sgmnt = new ConcaveContourSegment(contour, start, end, centerIndex, depth, cHullAngle);
					segments.Add(sgmnt);
				}
			}

			return segments.ToArray();
		}

		/// <summary>
		/// Gets a set of Contour Points
		/// </summary>
		/// <returns>The contour points from start to end with their depth.</returns>
		public ConcaveContourPoint[] GetPoints()
		{
			List<ConcaveContourPoint> points = new List<ConcaveContourPoint>();
			int length = this.contour.Length;
			int count;
			Point pStart = this.contour[this.start];
			Point pEnd = this.contour[this.end];

			if (this.end < this.start)
			{
				// Unlike the count used in FindAll, this count includes both endpoints. With
				// length 10, start 8 and end 2 it is 10 - 8 + 2 + 1 = 5 (indices 8, 9, 0, 1, 2).
				count = length - this.start + this.end + 1;
			}
			else
			{
				count = this.end - this.start + 1;
			}

			for (int i = 0; i < count; i++)
			{
				int index = (this.start + i + length) % length;
				Point p = this.contour[index];
				double d = Geometry.GetHeight(pStart, pEnd, p);

				points.Add(new ConcaveContourPoint(this, index, p.X, p.Y, d));
			}

			return points.ToArray();
		}

		/// <summary>
		/// Converts this ConcaveContourSegment into a user-readable string.
		/// </summary>
		/// <returns>A user-readable string.</returns>
		public override string ToString()
		{
			return "{Start=" + this.start + ", End=" + this.end + ", Center=" + this.center + ", Depth=" + this.depth + ", Angle=" + this.angle + "}";
		}
	}
}
