using System.Drawing;

namespace SharpAccessory.Imaging.Analysis
{
	/// <summary>
	/// Represents an edge: a monotonic intensity ramp along an image row.
	/// </summary>
	public sealed class EdgeInfo
	{
		/// <summary>
		/// Set only by the constructor and exposed only through getters, so an edge cannot change
		/// after it is created.
		/// </summary>
		private Point min;
		private Point max;
		private Point maxGradient;

		/// <summary>
		/// Gets the position of the ramp's darkest pixel.
		/// </summary>
		public Point Min
		{
			get { return min; }
		}

		/// <summary>
		/// Gets the position of the ramp's brightest pixel.
		/// </summary>
		public Point Max
		{
			get { return max; }
		}

		/// <summary>
		/// Gets the position of the ramp's steepest step: its right pixel, which is the bright one of
		/// a rising and the dark one of a falling ramp.
		/// </summary>
		public Point MaxGradient
		{
			get { return maxGradient; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EdgeInfo"/> class.
		/// </summary>
		/// <param name="min">The position of the darkest pixel.</param>
		/// <param name="max">The position of the brightest pixel.</param>
		/// <param name="maxGradient">The position of the steepest step.</param>
		public EdgeInfo(Point min, Point max, Point maxGradient)
		{
			// Nothing here checks that the points share a row or come in order; EdgeDetector
			// always passes points on the same row y.
			this.min = min;
			this.max = max;
			this.maxGradient = maxGradient;
		}
	}
}
