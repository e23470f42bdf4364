using System;
using System.Collections.Generic;
using System.Drawing;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents the contour of an <see cref="ObjectLayer"/> or 
	/// an <see cref="ImageObject"/>.
	/// </summary>
	public class Contour
	{
		private Point[] points;

		/// <summary>
		/// Gets the <see cref="Point"/> at the specified index.
		/// </summary>
		/// <value>The point at the specified index.</value>
		public Point this[Int32 index]
		{
			get { return points[index]; }
		}

		/// <summary>
		/// Gets the number of points in this contour.
		/// </summary>
		/// <value>The number of points in this contour.</value>
		public Int32 Length
		{
			get { return points.Length; }
		}

		/// <summary>
		/// Gets a value indicating whether this contour is empty (does not consist of any points).
		/// </summary>
		/// <value><c>true</c> if this contour is empty; otherwise, <c>false</c>.</value>
		public Boolean IsEmpty
		{
			get { return points.Length == 0; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Contour"/> object.
		/// </summary>
		/// <param name="points">The points of this contour.</param>
		public Contour(Point[] points)
		{
			Accessory.EnsureNotNull("points", points);
			// The array is kept, not copied, so later changes made by the caller show up in this
			// contour.
			this.points = points;
		}

		/// <summary>
		/// Gets an empty, i.e. empty contour.
		/// </summary>
		/// <value>An empty contour.</value>
		public static Contour Empty
		{ get { return new Contour(new Point[0]); } }

		/// <summary>
		/// Gets the bounding box of this contour.
		/// </summary>
		/// <returns>The minimum-enclosing rectangle of this contour.</returns>
		public Rectangle FindBoundingBox()
		{
			if (points.Length == 0)
			{ return Rectangle.Empty; }

			Int32 left = Int32.MaxValue;
			Int32 right = Int32.MinValue;
			Int32 top = Int32.MaxValue;
			Int32 bottom = Int32.MinValue;
			{
				Int32 length = points.Length;
				Point p;
				for (Int32 i = 0; i < length; i++)
				{
					p = points[i];
					if (p.X < left) { left = p.X; }
					if (p.X > right) { right = p.X; }
					if (p.Y < top) { top = p.Y; }
					if (p.Y > bottom) { bottom = p.Y; }
				}
			}

			// The +1 makes the size inclusive: left 2 and right 5 give a width of 4.
			return new Rectangle(left, top, right - left + 1, bottom - top + 1);
		}

		/// <summary>
		/// Gets the 8-connectivity chaincode of this contour.
		/// </summary>
		/// <returns>The 8-connectivity chaincode of this contour.</returns>
		public Int32[] GetChainCode()
		{
			if (points.Length == 0)
			{ return new Int32[0]; }

			// The table is indexed [dx + 1, dy + 1]. Step (1, 0) gives 0, (1, 1) gives 1 and (-1,
			// 0) gives 4.
			Int32[,] mapping = new Int32[,]
			{
				{5,4,3},
				{6,-1,2},
				{7,0,1}
			};

			// There is one code per step between consecutive points, so there are Length - 1
			// codes. The step from the last point back to the first is not coded, and a single
			// point gives an empty array.
			Int32[] chainCode = new Int32[points.Length - 1];
			Int32 max = points.Length - 2;
			for (Int32 k = 0; k <= max; k++)
			{
				// 3 2 1
				// 4 - 0
				// 5 6 7

				Point next = points[k + 1];
				Point current = points[k];
				Int32 dx = next.X - current.X;
				Int32 dy = next.Y - current.Y;
				// Consecutive points must be distinct 8-neighbours; anything else makes the
				// contour invalid.
				if (dx < -1 || dx > 1 || dy < -1 || dy > 1)
				{
					throw new InvalidContourException(this);
				}

				if (dx == 0 && dy == 0)
				{
					throw new InvalidContourException(this);
				}

				chainCode[k] = mapping[dx + 1, dy + 1];
			}

			return chainCode;
		}

		/// <summary>
		/// Gets all freeman points as a FreemanPoint array.
		/// </summary>
		/// <returns>All freeman points as a FreemanPoint array.</returns>
		public FreemanPoint[] GetFreemanPoints()
		{
			FreemanPoint[] points;
			Int32[] chainCode = GetChainCode();
			points = new FreemanPoint[chainCode.Length];

			Int32 next;
			Int32 lastIndex = points.Length - 1;
			if (points.Length != 0)
			{
				// The first Freeman point takes the last code as its previous direction, as though
				// the contour were closed. There is one Freeman point per code, so the last
				// contour point gets none.
				points[0] = new FreemanPoint(this[0], chainCode[lastIndex], chainCode[0]);
			}

			for (Int32 i = 1; i <= lastIndex; i++)
			{
				Int32 prev = chainCode[i - 1];
				next = chainCode[i];

				points[i] = new FreemanPoint(this[i], prev, next);
			}

			return points;
		}

		/// <summary>
		/// Gets the points of this contour.
		/// </summary>
		/// <returns>An array of points of this contour.</returns>
		public Point[] GetPoints()
		{ return (Point[])points.Clone(); }

		/// <summary>
		/// Determines whether this contour contains the specified coordinates.
		/// </summary>
		/// <param name="p">A <see cref="Point"/> object specifying the X- and Y-coordinates to test.</param>
		/// <returns>
		/// 	<c>true</c> if the specified X- and Y-coordinates are within the bounds of this contour;
		/// otherwise, <c>false</c>.
		/// </returns>
		public Boolean Contains(Point p)
		{ return Contains(p.X, p.Y); }

		/// <summary>
		/// Determines whether this contour contains the specified coordinates.
		/// </summary>
		/// <param name="x">The X-coordinate to test.</param>
		/// <param name="y">The Y-coordinate to test.</param>
		/// <returns>
		/// 	<c>true</c> if the specified X- and Y-coordinates are within the bounds of this contour;
		/// otherwise, <c>false</c>.
		/// </returns>
		public Boolean Contains(Int32 x, Int32 y)
		{
			Point p2;
			Int32 count = points.Length;
			for (Int32 i = 0; i < count; i++)
			{
				p2 = points[i];
				if (p2.X == x && p2.Y == y)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fills the contour using the scanline algorithm and the specified map.
		/// </summary>
		/// <param name="map">The map.</param>
		/// <param name="id">The id to fill with.</param>
		/// <param name="overwrite">
		/// Determines whether to overwrite only empty IDs or
		/// whether to overwrite other pixels as well.
		/// </param>
		/// <returns>The number of pixels that were filled.</returns>
		public Int32 Fill(IMap map, UInt32 id, Boolean overwrite)
		{
			Accessory.EnsureNotNull("map", map);

			FreemanPoint[] freeman;
			FreemanPoint point, opening, closing;
			Int32 maxLine, max;
			Rectangle rect = FindBoundingBox();

			freeman = GetFreemanPoints();
			Int32 maxFreeman = freeman.Length - 1;
			max = points.Length - 1;

			List<FreemanPoint> lines = new List<FreemanPoint>();

			Int32 top = rect.Y;
			Int32 bottom = rect.Bottom;

			Int32 fillcount = 0;
			// Contour pixels are set first, because the spans filled below exclude their end
			// points.
			for (Int32 i = 0; i <= max; i++)
			{
				Point p = points[i];
				if (map[p.X, p.Y] != id)
				{
					// A pixel holding another id changes only when overwrite is set. fillcount
					// counts only pixels that actually changed.
					if (map[p.X, p.Y] == 0 || overwrite)
					{
						map[p.X, p.Y] = id;
						fillcount++;
					}
				}
			}

			// rect.Bottom is one past the lowest row, so this loop includes every row of the
			// contour.
			for (Int32 y = top; y < bottom; y++)
			{
				for (Int32 j = 0; j <= maxFreeman; j++)
				{
					point = freeman[j];
					if (point.Y == y)
					{
						if (point.IsOpeningPoint || point.IsClosingPoint)
						{
							lines.Add(point);
						}
					}
				}

				// Points are sorted by X, and at equal X an opening point comes before a closing
				// point, so each opening pairs with the closing that follows it.
				lines.Sort(Compare);

				maxLine = lines.Count - 1;
				for (Int32 j = 0; j <= maxLine; j++)
				{
					opening = lines[j];

					if (opening.IsOpeningPoint)
					{
						// If no closing point follows, the span ends at the last point of the row.
						// If the opening point is itself the last, nothing is filled.
						closing = opening;
						for (Int32 k = j + 1; k <= maxLine; k++)
						{
							closing = lines[k];
							if (closing.IsClosingPoint)
							{ break; }
						}

						// Both end pixels are excluded because they are contour pixels and were
						// already set.
						for (Int32 f = opening.X + 1; f < closing.X; f++)
						{
							if (map[f, y] != id)
							{
								if (map[f, y] == 0 || overwrite)
								{
									map[f, y] = id;
									fillcount++;
								}
							}
						}
					}
				}

				lines.Clear();
			}

			return fillcount;
		}

		private static Int32 Compare(FreemanPoint p1, FreemanPoint p2)
		{
			if (p1.X == p2.X)
			{
				if (p1.IsOpeningPoint && p2.IsClosingPoint)
				{ return -1; }
				else if (p2.IsOpeningPoint && p1.IsClosingPoint)
				{ return 1; }
				else { return 0; }
			}
			else
			{ return p1.X - p2.X; }
		}
	}
}
