using System;
using System.Drawing;

using SharpAccessory.Imaging.Processors;
using SharpAccessory.Math;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.Eccentricity
	/// <summary>
	/// Represents a measurement the shape of an image object and its tesselation
	/// pattern.
	/// </summary>
	public struct Eccentricity
	{	//SharpAccessory.Imaging.Segmentation.Eccentricity
	
		private double diameter;
		private double smallGap;
		private double largeGap;
		private double angle;

		/// <summary>
		/// Gets or sets a very simple estimation of the angle between the axis of
		/// least second moment and the x axis.
		/// </summary>
		public double Angle
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity
		
			get { return angle; }
			set { angle = value; }
		}

		/// <summary>
		/// Gets or sets the object's diameter in the direction of the
		/// estimated axis of least second moment.
		/// </summary>
		public double Diameter
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity
		
			get { return diameter; }
			set { diameter = value; }
		}

		/// <summary>
		/// Gets or sets the smaller of the two gaps parallel to and at both sides
		/// of the object, measured between the object and the tesselation
		/// pattern where non-object fragments are not considered.
		/// </summary>
		public double SmallGap
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity
		
			get { return smallGap; }
			set { smallGap = value; }
		}

		/// <summary>
		/// Gets or sets the larger of the two gaps parallel to and at both sides
		/// of the object, measured between the object and the tesselation
		/// pattern where non-object fragments are not considered.
		/// </summary>
		public double LargeGap
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity
		
			get { return largeGap; }
			set { largeGap = value; }
		}

		/// <summary>
		/// Gets the eccentricity's significance.
		/// </summary>
		public double Significance
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity
		
			get { return GetSignificance(); }
		}

		/// <summary>
		/// Gets whether this Eccentricity equals the Empty value.
		/// </summary>
		public bool IsEmpty
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity
		
			get
			{	//SharpAccessory.Imaging.Segmentation.Eccentricity
			
				return angle == 0 && diameter == 0 &&
					smallGap == 0 && largeGap == 0;
			}
		}

		/// <summary>
		/// Initializes a new instance of the Eccentricity structure.
		/// </summary>
		/// <param name="angle">
		/// Very simple estimation of the angle between the axis of least second
		/// moment and the x axis.
		/// </param>
		/// <param name="diameter">
		/// The object's diameter in the direction of the estimated axis of least
		/// second moment.
		/// </param>
		/// <param name="smallGap">
		/// The smaller of two gaps parallel to and at both sides of the object,
		/// measured between the object and the tesselation pattern where
		/// non-object fragments are not considered.
		/// </param>
		/// <param name="largeGap">
		/// The larger of the two gaps parallel to and at both sides of the object,
		/// measured between the object and the tesselation pattern where
		/// non-object fragments are not considered.
		/// </param>
		public Eccentricity(double angle, double diameter, double smallGap, double largeGap)
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity
		
			this.diameter = diameter;
			this.smallGap = smallGap;
			this.largeGap = largeGap;
			this.angle = angle;
		}

		/// <summary>
		/// Gets the empty eccentricity.
		/// </summary>
		public static Eccentricity Empty
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity
		
			get { return new Eccentricity(0, 0, 0, 0); }
		}

		/// <summary>
		/// Finds an eccentricity for the specified image object and tesselation
		/// pattern. The specified tesselation pattern is not modified.
		/// </summary>
		/// <param name="imageObject">
		/// The image object whose eccentricity is to be found.
		/// </param>
		/// <param name="tesselationObject">
		/// The image object in the tesselation pattern.
		/// </param>
		/// <returns>
		/// The eccentricity of the specified image object.
		/// </returns>
		/// <exception cref="T:System.ArgumentNullException"/>
		/// <exception cref="T:System.InvalidOperationException"/>
		public static Eccentricity Find(ImageObject imageObject, ImageObject tesselationObject)
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity
			
			Accessory.EnsureNotNull("imageObject", imageObject);
			Accessory.EnsureNotNull("tesselationObject", tesselationObject);
			// Both objects are read through Layer.Map below, so each must belong to a layer.
			tesselationObject.EnsureAssignedToLayer();
			imageObject.EnsureAssignedToLayer();

			double angle, diameter, smallGap, largeGap;
			PointF cRight, cLeft, center;
			PointF pLeft, pRight;

			// Find centroids.
			PointF tCenter = FindCentroid(tesselationObject);
			center = FindCentroid(imageObject);

			// The measuring direction runs from the object's centroid toward the centroid of its
			// tesselation cell.
			angle = Geometry.GetAngle(center, tCenter);
			// pLeft lies toward the tesselation centroid and pRight lies opposite it.
			pRight = FindBorder(imageObject, center, angle + System.Math.PI);
			pLeft = FindBorder(imageObject, center, angle);
			// Each tesselation border is searched from the matching object border outward in the
			// same direction, so each gap spans only the space beyond the object.
			cRight = FindBorder(tesselationObject, pRight, angle + System.Math.PI);
			cLeft = FindBorder(tesselationObject, pLeft, angle);

			diameter = Geometry.GetDistance(pLeft, pRight);
			double gapLeft = Geometry.GetDistance(pLeft, cLeft);
			double gapRight = Geometry.GetDistance(pRight, cRight);

			// Sorting the two gaps makes SmallGap ≤ LargeGap whichever side is closer.
			smallGap = System.Math.Min(gapLeft, gapRight);
			largeGap = System.Math.Max(gapLeft, gapRight);

			return new Eccentricity(angle, diameter, smallGap, largeGap);
		}

		/// <summary>
		/// Gets a string that represents the Eccentricity.
		/// </summary>
		/// <returns>
		/// The string representation of this Eccentricity.
		/// </returns>
		public override string ToString()
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity
		
			return "{Angle=" + angle +
				", Diameter=" + diameter +
				", SmallGap=" + smallGap +
				", LargeGap=" + largeGap + "}";
		}

		/// <summary>
		/// Steps one pixel at a time along the ray from seed and returns the last pixel that still
		/// carries the object's Id. If the first step already leaves the object, the seed itself is
		/// returned.
		/// </summary>
		private static PointF FindBorder(ImageObject imageObject, PointF seed,
			double angle)
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity
		
			double sin = System.Math.Sin(angle);
			double cos = System.Math.Cos(angle);

			int xT, yT;
			PointF point = seed;

			for (int distance = 1; distance < Int32.MaxValue; distance++)
			{	//SharpAccessory.Imaging.Segmentation.Eccentricity

				// Adding .5 before the int cast rounds non-negative coordinates to the nearest
				// pixel.
				xT = (int)(seed.X + distance * cos + .5f);
				yT = (int)(seed.Y + distance * sin + .5f);

				if (imageObject.Layer.Map[xT, yT] != imageObject.Id)
				{	//SharpAccessory.Imaging.Segmentation.Eccentricity

					break;
				}
				point = new PointF(xT, yT);
			}

			return point;
		}

		/// <summary>
		/// Mean pixel position of all pixels with the object's Id inside the contour's bounding
		/// box. If none match, num is 0 and both coordinates become NaN.
		/// </summary>
		private static PointF FindCentroid(ImageObject imageObject)
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity

			Rectangle rect = imageObject.Contour.FindBoundingBox();

			float num = 0;
			float x = 0;
			float y = 0;
			// u runs over rows and v over columns, while the map is indexed [x, y].
			for (int u = rect.Y; u < rect.Bottom; u++)
			{	//SharpAccessory.Imaging.Segmentation.Eccentricity
			
				for (int v = rect.X; v < rect.Right; v++)
				{	//SharpAccessory.Imaging.Segmentation.Eccentricity

					if (imageObject.Layer.Map[v, u] == imageObject.Id)
					{	//SharpAccessory.Imaging.Segmentation.Eccentricity

						num++;
						x += v;
						y += u;
					}
				}
			}

			x /= num;
			y /= num;

			return new PointF(x, y);
		}

		/// <summary>
		/// (2·large/(large+small) − 1) measures the imbalance, capped by (large−small)/diameter at
		/// 1. Gaps 3 and 1 with diameter 4 give 0.5 · 0.5 = 0.25.
		/// </summary>
		private double GetSignificance()
		{	//SharpAccessory.Imaging.Segmentation.Eccentricity

			// Without this check, two zero gaps would divide 0 by 0.
			if (smallGap == 0 && largeGap == 0) return 0;

			return (2 *
				((largeGap) / (largeGap + smallGap))
				- 1) * System.Math.Min((largeGap - smallGap) / diameter, 1);
		}
	}
}
