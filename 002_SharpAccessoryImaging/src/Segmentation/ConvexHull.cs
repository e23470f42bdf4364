using System.Collections.Generic;
using System.Drawing;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents a convex hull computed for a geometric structure.
	/// </summary>
	public class ConvexHull
	{
		#region Fields

		private Point[] vertices;

		#endregion

		/// <summary>
		/// Gets the point at the specified index.
		/// </summary>
		/// <param name="index">The index of the point to get.</param>
		/// <returns>The <see cref="Point"/> at the specified index.</returns>
		public Point this[int index] { get { return vertices[index]; } }

		/// <summary>
		/// Gets the number of points of the convex hull.
		/// </summary>
		public int Length { get { return vertices.Length; } }
		/// <summary>
		/// Gets a value indicating whether the convex hull is empty.
		/// </summary>
		public bool IsEmpty { get { return vertices.Length == 0; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConvexHull"/> class
		/// using the specified vertices.
		/// </summary>
		/// <param name="vertices">The vertices to compute the convex hull for.</param>
		public ConvexHull(Point[] vertices)
		{
			Accessory.EnsureNotNull("vertices", vertices);
			// The array is kept as given, not copied, so later changes to it by the caller show
			// through this hull. GetVertices hands out a copy instead.
			this.vertices = vertices;
		}

		/// <summary>
		/// Gets a empty convex hull object.
		/// </summary>
		public static ConvexHull Empty { get { return new ConvexHull(new Point[0]); } }

		/// <summary>
		/// Gets the convex hull for a contour.
		/// </summary>
		/// <param name="contour">The contour object.</param>
		/// <returns>
		/// A <see cref="ConvexHull"/> object that encloses the specified
		/// <paramref name="contour"/>.
		/// </returns>
		public static ConvexHull FromContour(Contour contour)
		{
			Accessory.EnsureNotNull("contour", contour);
			return FromPointSet(contour.GetPoints());
		}

		/// <summary>
		/// Gets the convex hull for the specified vertex sequence.
		/// </summary>
		/// <param name="points">The vertices to compute the convex hull for.</param>
		/// <returns>
		/// A <see cref="ConvexHull"/> object that encloses the specified sequence
		/// of <paramref name="points"/>.
		/// </returns>
		public static ConvexHull FromPointSet(Point[] points)
		{
			Accessory.EnsureNotNull("points", points);
			return new ConvexHull(FindVertices(points));
		}

		/// <summary>
		/// Determines whether the specified point is a vertex of the convex hull.
		/// </summary>
		/// <param name="p">The point to test.</param>
		/// <returns>
		/// <see langword="true"/> if the specified <paramref name="p"/> is a vertex
		/// of the convex hull, otherwise <see langword="false"/>.
		/// </returns>
		public bool Contains(Point p)
		{
			return Contains(p.X, p.Y);
		}

		/// <summary>
		/// Determines whether the specified position is a vertex of the convex hull.
		/// </summary>
		/// <param name="x">The x-coordinate to test.</param>
		/// <param name="y">The y-coordinate to test.</param>
		/// <returns>
		/// <see langword="true"/> if the specified position is a vertex of the
		/// convex hull, otherwise <see langword="false"/>.
		/// </returns>
		/// <remarks>
		/// This method simply checks, whether the specified position is the same
		/// as one of the vertices of the convex hull. It performs no check
		/// whether another part of the plain, that is not a vertex possibly,
		/// is enclosed by the convex hull.
		/// </remarks>
		public bool Contains(int x, int y)
		{
			// Linear scan for an exact match with a vertex. Points inside the hull but not on a
			// vertex give false.
			foreach (Point t in vertices)
			{
				if (t.X == x && t.Y == y)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Calculates the enclosing rectangle of the convex hull.
		/// </summary>
		/// <returns>
		/// A rectangle that encloses the convex hull.
		/// </returns>
		public Rectangle FindBoundingBox()
		{
			if (vertices.Length == 0)
				return Rectangle.Empty;

			int xmin = int.MaxValue;
			int xmax = int.MinValue;
			int ymin = int.MaxValue;
			int ymax = int.MinValue;

			foreach (Point p in vertices)
			{
				if (p.X < xmin)
					xmin = p.X;
				if (p.X > xmax)
					xmax = p.X;
				if (p.Y < ymin)
					ymin = p.Y;
				if (p.Y > ymax)
					ymax = p.Y;
			}

			// The +1 counts both end pixels. For xmin 2 and xmax 5 the width is 4, and a single
			// point gives a 1x1 rectangle.
			return new Rectangle(
				xmin, ymin,
				xmax - xmin + 1,
				ymax - ymin + 1);
		}

		/// <summary>
		/// Returns all vertices that belong to the convex hull.
		/// </summary>
		/// <returns>A point sequence.</returns>
		public Point[] GetVertices()
		{
			// Returns a copy, so callers cannot alter the hull's vertices.
			return (Point[])vertices.Clone();
		}

		#region Private methods

		/// <summary>
		/// Quickhull. The result is a closed cycle of vertices. Points lying exactly on a hull edge
		/// are dropped, and so are repeated copies of min or max.
		/// </summary>
		private static Point[] FindVertices(Point[] points)
		{
			// Fewer than three points are copied unchanged, duplicates included.
			if (points.Length < 3)
				return (Point[])points.Clone();

			List<Point> vertices = new List<Point>();
			List<Point> points1 = new List<Point>();
			List<Point> points2 = new List<Point>();

			Point min;
			Point max;

			FindMinMaxX(points, out min, out max);

			// The list starts as [min, max]. Every later insert goes just before B, which keeps
			// the list a cycle: max, points2 side, min, points1 side, back to max.
			vertices.Add(min);
			vertices.Add(max);

			foreach (Point p in points)
			{
				int side = GetLocation(min, max, p);
				// Side 0 means the point lies on the min-max line. This includes min and max
				// themselves, and such points are never hull vertices here.
				if (side < 0)
					points2.Add(p);
				if (side > 0)
					points1.Add(p);
			}

			// Each call inserts only before its own B, so the two halves do not disturb each
			// other's order.
			FindVertices(max, min, points2, vertices);
			FindVertices(min, max, points1, vertices);

			return vertices.ToArray();
		}

		/// <summary>
		/// Finds the point C farthest from line AB on one side and puts it between A and B. Points
		/// inside triangle ACB are discarded, and only those beyond AC or CB are passed on.
		/// </summary>
		private static void FindVertices(Point A, Point B, List<Point> points, List<Point> vertices)
		{
			if (points.Count == 0)
				return;

			// B is located before the insert. Inserting at B's index places the new point between
			// A and B in the cycle. When B sits at index 0, the point lands at the start, which
			// wraps after A at the end.
			int index = vertices.IndexOf(B);
			if (points.Count == 1)
			{
				vertices.Insert(index, points[0]);
				return;
			}

			double bestVal = double.MinValue;
			double bestDist = double.MaxValue;

			Point C = Point.Empty;
			for (int i = 0; i < points.Count; i++)
			{
				Point p = points[i];

				double t = GetApproxDistance(A, B, p);
				double d = GetApproxDistance(A, p);

				// On equal distance from the line, the point nearer to A wins, so the choice does
				// not depend on input order.
				if (t > bestVal || t == bestVal && d < bestDist)
				{
					bestVal = t;
					bestDist = d;

					C = p;
				}
			}

			vertices.Insert(index, C);

			// Removes C together with any duplicates of it.
			points.RemoveAll(p => p == C);

			List<Point> points1 = new List<Point>();
			List<Point> points2 = new List<Point>();

			for (int i = 0; i < points.Count; i++)
			{
				Point p = points[i];

				// Points with location 0 on AC or CB lie on an edge and are not kept.
				if (GetLocation(A, C, p) > 0)
					points1.Add(p);
				if (GetLocation(C, B, p) > 0)
					points2.Add(p);
			}

			FindVertices(A, C, points1, vertices);
			FindVertices(C, B, points2, vertices);
		}

		/// <summary>
		/// The leftmost point is taken with the smallest Y among ties, and the rightmost with the
		/// largest Y.
		/// </summary>
		private static void FindMinMaxX(Point[] points, out Point min, out Point max)
		{
			int xmax, xmin;
			int ymin, ymax;

			int n = points.Length;

			xmin = int.MaxValue;
			xmax = int.MinValue;
			ymin = 0;
			ymax = 0;

			for (int i = 0; i < n; i++)
			{
				Point p = points[i];

				if (p.X < xmin || (p.X == xmin && p.Y < ymin))
				{
					xmin = p.X;
					ymin = p.Y;
				}
				if (p.X > xmax || (p.X == xmax && p.Y > ymax))
				{
					xmax = p.X;
					ymax = p.Y;
				}
			}

			min = new Point(xmin, ymin);
			max = new Point(xmax, ymax);
		}

		/// <summary>
		/// Squared distance without a square root, which is enough for comparisons. (0,0) and (3,4)
		/// give 25.
		/// </summary>
		private static double GetApproxDistance(Point A, Point B)
		{
			int dx = A.X - B.X;
			int dy = A.Y - B.Y;

			return dx * dx + dy * dy;
		}

		/// <summary>
		/// Absolute cross product, twice the area of triangle ABC. For fixed A and B it orders
		/// points like their distance to line AB. A(0,0), B(4,0), C(1,3) gives 12.
		/// </summary>
		private static double GetApproxDistance(Point A, Point B, Point C)
		{
			int dist = (B.X - A.X) * (A.Y - C.Y) - (B.Y - A.Y) * (A.X - C.X);
			if (dist < 0)
				dist = -dist;

			return dist;
		}

		/// <summary>
		/// The sign tells which side of A→B the point C lies on, and 0 means collinear. A(0,0),
		/// B(4,0), C(1,3) gives 12.
		/// </summary>
		private static int GetLocation(Point A, Point B, Point C)
		{
			return (B.X - A.X) * (C.Y - A.Y) - (B.Y - A.Y) * (C.X - A.X);
		}

		#endregion
	}
}
