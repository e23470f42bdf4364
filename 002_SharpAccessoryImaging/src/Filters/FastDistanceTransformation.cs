using System.Collections.Generic;
using System.Drawing;
using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Filters
{
	/// <summary>
	/// Computes the city-block distance of each pixel of a map to the border of its object: 0 for the
	/// id 0, 1 for a pixel next to another id or the outside of the map, and one more per step inward.
	/// </summary>
	public sealed class FastDistanceTransformation
	{
		/// <summary>
		/// Computes the distances of a map.
		/// </summary>
		/// <param name="map">The map.</param>
		/// <returns>A new, writable map of the distances.</returns>
		public IMap Execute(IMap map)
		{
			Accessory.EnsureNotNull("map", map);

			int width = map.Width;
			int height = map.Height;
			// A distance of 0 marks a pixel of an object as not yet reached.
			Map distances = new Map(width, height);
			Queue<Point> queue = new Queue<Point>();
			Point[] steps = new Point[] { new Point(1, 0), new Point(0, 1), new Point(-1, 0), new Point(0, -1) };

			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					uint id = map[x, y];
					if (id == 0) continue;
					foreach (Point step in steps)
					{
						int xn = x + step.X, yn = y + step.Y;
						// A pixel is on the border if any 4-neighbour has another id or lies
						// outside the map. The break enqueues it only once.
						if (xn < 0 || yn < 0 || xn >= width || yn >= height || map[xn, yn] != id)
						{
							distances[x, y] = 1;
							queue.Enqueue(new Point(x, y));
							break;
						}
					}
				}
			}

			// breadth-first inward, within each object
			while (queue.Count != 0)
			{
				Point p = queue.Dequeue();
				uint id = map[p.X, p.Y];
				foreach (Point step in steps)
				{
					int xn = p.X + step.X, yn = p.Y + step.Y;
					// Breadth-first order reaches each pixel first by its shortest path. The id
					// check keeps the search inside one object, and id-0 pixels are never
					// enqueued.
					if (xn < 0 || yn < 0 || xn >= width || yn >= height || map[xn, yn] != id || distances[xn, yn] != 0) continue;
					distances[xn, yn] = distances[p.X, p.Y] + 1;
					queue.Enqueue(new Point(xn, yn));
				}
			}

			return distances;
		}
	}
}
