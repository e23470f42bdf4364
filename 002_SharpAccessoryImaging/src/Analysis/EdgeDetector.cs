using System.Collections.Generic;
using System.Drawing;
using SharpAccessory.Imaging.Processors;

namespace SharpAccessory.Imaging.Analysis
{
	/// <summary>
	/// Finds the edges of an image along its rows. An edge is a maximal run of pixels whose intensity
	/// rises, or falls, from each pixel to the next; its contrast is the difference between its
	/// brightest and its darkest pixel.
	/// </summary>
	public sealed class EdgeDetector
	{
		/// <summary>
		/// Finds the edges of every row of an image.
		/// </summary>
		/// <param name="p">The image.</param>
		/// <param name="minContrast">
		/// The smallest contrast of an edge that is returned; 1 returns every edge.
		/// </param>
		/// <returns>The edges, row by row from left to right.</returns>
		public EdgeInfo[] FindHorizontalEdges(GrayscaleProcessor p, int minContrast)
		{
			Accessory.EnsureNotNull("p", p);

			List<EdgeInfo> edges = new List<EdgeInfo>();
			for (int y = 0; y < p.Height; y++)
			{
				int x = 0;
				// Each pixel is compared with its right neighbour, so a row one pixel wide yields
				// no edges.
				while (x < p.Width - 1)
				{
					int step = (int)p[x + 1, y] - (int)p[x, y];
					// Flat steps belong to no ramp and are skipped.
					if (step == 0)
					{
						x++;
						continue;
					}

					int start = x;
					int steepest = x + 1;
					int maxStep = System.Math.Abs(step);
					x++;
					while (x < p.Width - 1)
					{
						int next = (int)p[x + 1, y] - (int)p[x, y];
						// A ramp ends at a flat step or a change of direction. x stays on its last
						// pixel, which also starts the next ramp. Example: the row 10, 20, 40, 30
						// gives a rising ramp 0..2 (contrast 30, steepest at 2), then a falling
						// ramp 2..3 (contrast 10).
						if (next == 0 || (next > 0) != (step > 0)) break;
						// A strict comparison, so on ties the leftmost steepest step is kept.
						if (System.Math.Abs(next) > maxStep)
						{
							maxStep = System.Math.Abs(next);
							steepest = x + 1;
						}
						x++;
					}

					// The ramp is monotonic, so its end-to-end difference is its contrast. Every
					// ramp has a contrast of at least 1, so a minContrast of 1 or less keeps them
					// all.
					if (System.Math.Abs((int)p[x, y] - (int)p[start, y]) < minContrast) continue;

					Point first = new Point(start, y), last = new Point(x, y);
					// A rising ramp is darkest at its first pixel, a falling one at its last.
					if (step > 0) edges.Add(new EdgeInfo(first, last, new Point(steepest, y)));
					else edges.Add(new EdgeInfo(last, first, new Point(steepest, y)));
				}
			}
			return edges.ToArray();
		}
	}
}
