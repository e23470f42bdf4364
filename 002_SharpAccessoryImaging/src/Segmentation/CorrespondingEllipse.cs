using System;
using System.Drawing;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents a scaleable and turnable ellipse that infolds a given contour.
	/// </summary>
	public struct CorrespondingEllipse
	{
		private Single majorAxis;
		private Single minorAxis;
		private Single angle;

		/// <summary>
		/// Gets or sets the major axis.
		/// </summary>
		/// <value>The major axis.</value>
		public Single MajorAxis
		{
			get { return this.majorAxis; }
			set { this.majorAxis = value; }
		}

		/// <summary>
		/// Gets or sets the minor axis.
		/// </summary>
		/// <value>The minor axis.</value>
		public Single MinorAxis
		{
			get { return this.minorAxis; }
			set { this.minorAxis = value; }
		}

		/// <summary>
		/// Gets or sets the angle to the X axis.
		/// </summary>
		/// <value>The angle to the X axis.</value>
		public Single Angle
		{
			get { return this.angle; }
			set { this.angle = value; }
		}

		/// <summary>
		/// Gets the scaling factor of the minor axis depending on the major axis.
		/// </summary>
		/// <value>The scaling factor of the minor axis depending on the major axis.</value>
		public Single AspectRatio
		{
			get { return this.minorAxis / this.majorAxis; }
		}

		/// <summary>
		/// Gets a value indicating whether this is an empty ellipse.
		/// </summary>
		/// <value><c>true</c> if this is an empty ellipse; otherwise, <c>false</c>.</value>
		public Boolean IsEmpty
		{
			get { return this.majorAxis == 0 && this.minorAxis == 0 && this.angle == 0; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CorrespondingEllipse"/> struct.
		/// </summary>
		/// <param name="majorAxis">The major axis.</param>
		/// <param name="minorAxis">The minor axis.</param>
		/// <param name="angle">The angle to the X axis.</param>
		public CorrespondingEllipse(Single majorAxis, Single minorAxis, Single angle)
		{
			this.majorAxis = majorAxis;
			this.minorAxis = minorAxis;
			this.angle = angle;
		}

		/// <summary>
		/// Returns an empty corresponding ellipse (all values set to 0).
		/// </summary>
		/// <value>An empty corresponding ellipse.</value>
		public static CorrespondingEllipse Empty
		{ get { return new CorrespondingEllipse(0, 0, 0); } }

		/// <summary>
		/// Creates a corresponding ellipse from a given contour.
		/// </summary>
		/// <param name="contour">The contour.</param>
		/// <returns>A corresponding ellipse for the given contour.</returns>
		public static CorrespondingEllipse FromContour(Contour contour)
		{
			Accessory.EnsureNotNull("contour", contour);

			// An empty contour would leave the extremes at their sentinel values, so Empty is
			// returned instead.
			if (contour.IsEmpty)
			{
				return Empty;
			}

			Int32 l, r, t, b, bl, tr, tl, br;
			Single cx, cy, d1, d2, rad;
			Point[] points = contour.GetPoints();
			Single theta;

			Int32 length = points.Length;
			l = Int32.MaxValue;
			r = Int32.MinValue;
			t = Int32.MaxValue;
			b = Int32.MinValue;
			tl = Int32.MinValue;
			br = Int32.MinValue;
			bl = Int32.MaxValue;
			tr = Int32.MaxValue;

			// Extents are collected along x, y and the two diagonals x−y and x+y.
			for (Int32 i = 0; i < length; i++)
			{
				Point p = points[i];
				bl = System.Math.Min(bl, p.X - p.Y);
				br = System.Math.Max(br, p.X - p.Y);
				tr = System.Math.Min(tr, p.X + p.Y);
				tl = System.Math.Max(tl, p.X + p.Y);
				l = System.Math.Min(l, p.X);
				r = System.Math.Max(r, p.X);
				t = System.Math.Min(t, p.Y);
				b = System.Math.Max(b, p.Y);
			}

			// 0.7071 ≈ 1/√2 turns diagonal coordinate ranges into lengths along the 45° axes. The
			// +1 counts both end pixels.
			cy = 0.7071f * (tl - tr + 1);
			cx = 0.7071f * (br - bl + 1);

			d1 = r - l + 1;
			d2 = b - t + 1;

			// For the line of points (0,0) to (4,0): d1=5, d2=1 and cx=cy≈3.54. So rad=24,
			// major=5, minor=1 and theta=0. A single point gives major=minor=1.
			rad = (Single)System.Math.Sqrt((d1 * d1 - d2 * d2) * (d1 * d1 - d2 * d2) + (cy * cy - cx * cx) * (cy * cy - cx * cx));

			Single major = (Single)System.Math.Sqrt(0.5 * (d1 * d1 + d2 * d2 + rad));
			Single minor = (Single)System.Math.Sqrt(0.5 * (d1 * d1 + d2 * d2 - rad));

			Int32 w;
			if (cy - cx < 0)
			{
				w = -1;
			}
			else
			{
				w = 1;
			}

			Int32 z;
			if (d1 - d2 < 0)
			{
				z = -1;
			}
			else
			{
				z = 1;
			}

			// When d2 exceeds d1, z is −1 and w·π is added before halving, which turns the angle
			// by ±π/2 with the sign of cy−cx. The Atan term is skipped when both diagonal extents
			// match. If d1 equals d2, the float quotient is infinite and Atan yields ±π/2.
			theta = (Single)(w * (1 - z) * 1.570796f /*1/2 PI*/ + (cy * cy - cx * cx == 0 ? 0 : System.Math.Atan((double)((cy * cy - cx * cx) / (d1 * d1 - d2 * d2))))) / 2.0f;

			return new CorrespondingEllipse(major, minor, theta);
		}

		/// <summary>
		/// Converts this CorrespondingEllipse to a user-readable string.
		/// </summary>
		/// <returns>A user-readable string.</returns>
		public override String ToString()
		{
			return "{MajorAxis=" + this.majorAxis + ", MinorAxis=" + this.minorAxis + ", Angle=" + this.angle + "}";
		}
	}
}
