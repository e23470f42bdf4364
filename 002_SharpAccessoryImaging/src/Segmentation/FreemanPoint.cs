using System;
using System.Drawing;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents a point of a clockwise, closed contour with the chain codes that lead to it and
	/// away from it. A point where the contour goes up opens a scanline span, a point where it goes
	/// down closes one; a peak or a valley does neither.
	/// </summary>
	public struct FreemanPoint
	{
		private Point point;
		private Boolean isOpeningPoint;
		private Boolean isClosingPoint;

		/// <summary>
		/// Gets the X-coordinate of the point.
		/// </summary>
		public Int32 X
		{
			get { return point.X; }
		}

		/// <summary>
		/// Gets the Y-coordinate of the point.
		/// </summary>
		public Int32 Y
		{
			get { return point.Y; }
		}

		/// <summary>
		/// Gets a value indicating whether a scanline span of the filled area starts at this point.
		/// </summary>
		public Boolean IsOpeningPoint
		{
			get { return isOpeningPoint; }
		}

		/// <summary>
		/// Gets a value indicating whether a scanline span of the filled area ends at this point.
		/// </summary>
		public Boolean IsClosingPoint
		{
			get { return isClosingPoint; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FreemanPoint"/> structure.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <param name="previousCode">The chain code that leads to the point.</param>
		/// <param name="nextCode">The chain code that leads away from the point.</param>
		public FreemanPoint(Point point, Int32 previousCode, Int32 nextCode)
		{
			// Codes 5 to 7 count as up and 1 to 3 as down. Any other code, such as 0 or 4, is
			// neither.
			Boolean previousUp = IsUp(previousCode), nextUp = IsUp(nextCode);
			Boolean previousDown = IsDown(previousCode), nextDown = IsDown(nextCode);

			this.point = point;
			// Up then down, or down then up, is a peak or valley. It touches the scanline without
			// opening or closing a span.
			if ((previousUp && nextDown) || (previousDown && nextUp))
			{
				isOpeningPoint = false;
				isClosingPoint = false;
			}
			else
			{
				// Past the check above, up and down never both occur, so at most one flag is set.
				// Two codes that are neither up nor down set no flag.
				isOpeningPoint = previousUp || nextUp;
				isClosingPoint = previousDown || nextDown;
			}
		}

		private static Boolean IsUp(Int32 code)
		{
			return code >= 5 && code <= 7;
		}

		private static Boolean IsDown(Int32 code)
		{
			return code >= 1 && code <= 3;
		}
	}
}
