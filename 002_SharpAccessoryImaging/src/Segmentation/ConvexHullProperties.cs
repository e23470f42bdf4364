using System;
using System.Drawing;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents properties of a convex hull.
	/// </summary>
	public struct ConvexHullProperties
	{
		private float length;
		private float area;

		/// <summary>
		/// Gets or sets the area.
		/// </summary>
		public float Area
		{
			get { return area; }
			set { area = value; }
		}

		/// <summary>
		/// Gets or sets the length.
		/// </summary>
		public float Length
		{
			get { return length; }
			set { length = value; }
		}

		/// <summary>
		/// Gets the form factor, the squared length divided by the area.
		/// </summary>
		public float FormFactor
		{
			// Plain float division. Zero area with nonzero length gives infinity, and an empty
			// object gives NaN. A 10x10 square has length 40 and area 100, so the form factor is
			// 16.
			get { return length * length / area; }
		}

		/// <summary>
		/// Gets a value indicating whether all values indicate an empty object.
		/// </summary>
		public bool IsEmpty { get { return area == 0 && length == 0; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConvexHullProperties"/> structure.
		/// </summary>
		/// <param name="area">The area.</param>
		/// <param name="length">The length.</param>
		public ConvexHullProperties(float area, float length)
		{
			this.length = length;
			this.area = area;
		}

		/// <summary>
		/// Gets a empty properties collection.
		/// </summary>
		public static ConvexHullProperties Empty { get { return new ConvexHullProperties(0, 0); } }

		/// <summary>
		/// Gets the convex hull properties for a convex hull.
		/// </summary>
		/// <param name="convexHull">The convex hull data.</param>
		/// <returns>
		/// The area and length of the specified <paramref name="convexHull"/>.
		/// </returns>
		public static ConvexHullProperties FromConvexHull(ConvexHull convexHull)
		{
			Accessory.EnsureNotNull("convexHull", convexHull);

			float length = GetLength(convexHull);
			return new ConvexHullProperties(GetArea(convexHull), length);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return "{Area=" + area + ", Length=" + length + "}";
		}

		#region Private methods

		/// <summary>
		/// The modulo adds the closing edge from the last vertex back to the first. A two-point
		/// hull therefore counts its segment twice.
		/// </summary>
		private static float GetLength(ConvexHull convexHull)
		{
			if (convexHull.IsEmpty)
				return 0;

			double length = 0;
			int n = convexHull.Length;
			for (int i = 0; i < n; i++)
			{
				Point p1 = convexHull[(i + 1) % n];
				Point p = convexHull[i];

				double dx = p.X - p1.X;
				double dy = p.Y - p1.Y;

				length += System.Math.Sqrt(dx * dx + dy * dy);
			}

			return (float)length;
		}

		/// <summary>
		/// Shoelace formula. The square (0,0),(2,0),(2,2),(0,2) sums to 8, which halves to an area
		/// of 4.
		/// </summary>
		private static float GetArea(ConvexHull convexHull)
		{
			if (convexHull.Length < 3)
				return 0;

			int n = convexHull.Length;

			float area = 0;
			for (int i = 0; i < n; i++)
			{
				Point p1 = convexHull[(i + 1) % n];
				Point p = convexHull[i];

				float xk = p.X + p1.X;
				float delta = p1.Y - p.Y;

				area += xk * delta;
			}

			// Abs makes the result independent of the winding direction of the vertices.
			area = 0.5f * System.Math.Abs(area);

			return area;
		}

		#endregion
	}
}
