using System;
using System.Drawing;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents properties that can be associated with contours.
	/// </summary>
	public struct ContourProperties
	{
		#region Fields

		private float convexity;
		private float length;
		private float area;

		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets the approximated area of a contour.
		/// </summary>
		public float Area
		{
			get { return area; }
			set { area = value; }
		}

		/// <summary>
		/// Gets or sets the approximated length of a contour.
		/// </summary>
		public float Length
		{
			get { return length; }
			set { length = value; }
		}

		/// <summary>
		/// Gets or sets the convexity of a contour.
		/// </summary>
		public float Convexity
		{
			get { return convexity; }
			set { convexity = value; }
		}

		/// <summary>
		/// Gets the form factor, the squared length divided by the area.
		/// </summary>
		public float FormFactor
		{
			// A zero area gives Infinity or NaN under float rules. Empty gives 0 * 0 / 0 = NaN.
			get { return length * length / area; }
		}

		/// <summary>
		/// Gets a value indicating whether all values of this instance describe
		/// an empty object.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return
				    area == 0 &&
				    length == 0 &&
				    convexity == 0;
			}
		}

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="ContourProperties"/> structure.
		/// </summary>
		/// <param name="area">The approximated area.</param>
		/// <param name="length">The approximated length.</param>
		/// <param name="convexity">The convexity.</param>
		public ContourProperties(float area, float length, float convexity)
		{
			this.convexity = convexity;
			this.length = length;
			this.area = area;
		}

		#endregion

		/// <summary>
		/// Gets a empty collection of contour properties.
		/// </summary>
		public static ContourProperties Empty { get { return new ContourProperties(0, 0, 0); } }

		/// <summary>
		/// Gets the contour properties of the specified <see cref="Contour"/> object.
		/// </summary>
		/// <param name="contour">A contour.</param>
		/// <returns>
		/// A collection of contour properties describing the specified
		/// <paramref name="contour"/>.
		/// </returns>
		public static ContourProperties FromContour(Contour contour)
		{
			Accessory.EnsureNotNull("contour", contour);

			if (contour.IsEmpty)
				return Empty;

			// A single point has area 0, length 1 and convexity 1.
			if (contour.Length == 1)
				return new ContourProperties(0, 1, 1);
			// Two points cannot form a valid contour here.
			if (contour.Length == 2)
				throw new InvalidContourException(contour);

			int[,] deltas = new int[3, 3]
			{
				{5, 4, 3},
				{6, -1, 2},
				{7, 0, 1}
			};

			Point[] points = contour.GetPoints();

			// The loop walks Length - 1 steps. The last point enters only as pt2, so it does not
			// count toward the extents, and the closing step back to the first point is not
			// summed.
			int n = points.Length - 2;

			int xmin = int.MaxValue;
			int xmax = int.MinValue;
			int ymin = int.MaxValue;
			int ymax = int.MinValue;
			// The X - Y and X + Y extents measure the spread along the two diagonals. Convexity
			// adds them to the X and Y spreads.
			int belowLine05 = int.MaxValue;
			int aboveLine05 = int.MinValue;
			int belowLine05025 = int.MaxValue;
			int aboveLine05025 = int.MinValue;
			int cornerNum = 0;
			float w = 0;

			for (int i = 0; i <= n; i++)
			{
				Point pt2 = points[i + 1];
				Point pt1 = points[i];

				belowLine05 = System.Math.Min(belowLine05, pt1.X - pt1.Y);
				aboveLine05 = System.Math.Max(aboveLine05, pt1.X - pt1.Y);
				belowLine05025 = System.Math.Min(belowLine05025, pt1.X + pt1.Y);
				aboveLine05025 = System.Math.Max(aboveLine05025, pt1.X + pt1.Y);

				xmin = System.Math.Min(xmin, pt1.X);
				xmax = System.Math.Max(xmax, pt1.X);
				ymin = System.Math.Min(ymin, pt1.Y);
				ymax = System.Math.Max(ymax, pt1.Y);

				int dx = pt2.X - pt1.X;
				int dy = pt2.Y - pt1.Y;

				if (dx < -1 || dx > 1 || dy < -1 || dy > 1)
					throw new InvalidContourException(contour);
				if (dx == 0 && dy == 0)
					throw new InvalidContourException(contour);

				int d = deltas[dx + 1, dy + 1];
				// w sums signed trapezoids over y. Horizontal steps add or subtract y, diagonal
				// steps shift it by half a pixel, and vertical steps add nothing. Reversing the
				// traversal negates w.
				switch (d)
				{
					case 7:
						w -= (pt1.Y - 0.5f);
						break;
					case 1:
						w -= (pt1.Y + 0.5f);
						break;
					case 3:
						w += (pt1.Y + 0.5f);
						break;
					case 5:
						w += (pt1.Y - 0.5f);
						break;
					case 0:
						w -= pt1.Y;
						break;
					case 4:
						w += pt1.Y;
						break;
				}

				// Odd codes are diagonal steps and are counted as corners.
				if ((d & 1) != 0)
					cornerNum++;
			}

			// Each diagonal step counts about 1.4142 instead of 1. With 10 points and 4 diagonal
			// steps, l = 10 + 1.6568 = 11.6568.
			float l = 0.4142f * cornerNum + points.Length;
			float convexity = 2.0f * (xmax - xmin + ymax - ymin + aboveLine05 - belowLine05 + aboveLine05025 - belowLine05025) / (3.0f * points.Length + cornerNum);

			return new ContourProperties(w, l, convexity);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return "{Area=" + area + ", Length=" + length + ", Convexity=" + convexity + "}";
		}
	}
}
