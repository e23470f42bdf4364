using System;
using System.Collections.Generic;
using System.Drawing;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Filters
{
	/// <summary>
	/// Computes the euclidean distance of each pixel of a map to the nearest pixel with another id.
	/// Pixels outside the map count as another id; pixels with the id 0 get the distance 0.
	/// </summary>
	public sealed class DistanceTransformation
	{
		/// <summary>
		/// Computes the distances of the map of an object layer.
		/// </summary>
		/// <param name="layer">The object layer.</param>
		/// <returns>The distances, indexed [x, y].</returns>
		public double[,] Execute(ObjectLayer layer)
		{
			// A null layer is rejected here so the check names "layer" rather than "map".
			Accessory.EnsureNotNull("layer", layer);

			return Execute(layer.Map);
		}

		/// <summary>
		/// Computes the distances of a map.
		/// </summary>
		/// <param name="map">The map.</param>
		/// <returns>The distances, indexed [x, y].</returns>
		public double[,] Execute(IMap map)
		{
			Accessory.EnsureNotNull("map", map);

			int width = map.Width;
			int height = map.Height;
			double[,] distances = new double[width, height];

			// the bounds of each id; the nearest pixel with another id lies within them plus a margin of 1
			Dictionary<uint, Rectangle> bounds = new Dictionary<uint, Rectangle>();
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					uint id = map[x, y];
					if (id == 0) continue;
					Rectangle r;
					if (!bounds.TryGetValue(id, out r)) r = new Rectangle(x, y, 1, 1);
					bounds[id] = Rectangle.Union(r, new Rectangle(x, y, 1, 1));
				}
			}

			uint[] ids = new uint[bounds.Count];
			bounds.Keys.CopyTo(ids, 0);
			// Each iteration writes only the pixels of its own id into distances, so parallel
			// iterations never write the same cell. The bounds dictionary is only read here.
			Parallel.For(0, ids.Length, delegate(int i)
			{
				uint id = ids[i];
				Rectangle box = bounds[id];
				// The margin of 1 adds a ring with no pixel of this id, so every pixel of the id
				// has a site within the box.
				box.Inflate(1, 1);

				double[] squares = new double[box.Width * box.Height];
				for (int y = 0; y < box.Height; y++)
				{
					for (int x = 0; x < box.Width; x++)
					{
						// Pixels of this id start at infinity and every other pixel is a site at
						// 0, so each id pixel ends with the squared distance to the nearest other
						// id.
						squares[y * box.Width + x] = map[box.X + x, box.Y + y] == id ? double.PositiveInfinity : 0;
					}
				}
				GetSquaredDistances(squares, null, box.Width, box.Height);
				// The ring is skipped because it never holds this id.
				for (int y = 1; y < box.Height - 1; y++)
				{
					for (int x = 1; x < box.Width - 1; x++)
					{
						if (map[box.X + x, box.Y + y] == id) distances[box.X + x, box.Y + y] = System.Math.Sqrt(squares[y * box.Width + x]);
					}
				}
			});

			return distances;
		}

		/// <summary>
		/// Replaces each value of a row-major grid by the smallest squared euclidean distance plus value
		/// of all grid points; the points with the value 0 are the sites, the others are infinite.
		/// </summary>
		/// <param name="squares">The grid values, replaced by the squared distances.</param>
		/// <param name="sites">Null, or the site index of each grid point, replaced by the index of the nearest site.</param>
		/// <param name="width">The width of the grid.</param>
		/// <param name="height">The height of the grid.</param>
		internal static void GetSquaredDistances(double[] squares, int[] sites, int width, int height)
		{
			// One set of buffers sized to the longer side serves both the column and the row
			// passes.
			int n = System.Math.Max(width, height);
			int[] v = new int[n];
			double[] z = new double[n];
			double[] g = new double[n];
			int[] gs = new int[n];

			// Columns must be finished before rows: the row pass works on the column minima, which
			// gives the 2D result.
			for (int x = 0; x < width; x++) GetSquaredDistances(squares, sites, x, width, height, v, z, g, gs);
			for (int y = 0; y < height; y++) GetSquaredDistances(squares, sites, y * width, 1, width, v, z, g, gs);
		}

		/// <summary>
		/// Computes the lower envelope of the parabolas of one line of the grid (Felzenszwalb and Huttenlocher).
		/// </summary>
		private static void GetSquaredDistances(double[] squares, int[] sites, int start, int step, int length,
			int[] v, double[] z, double[] g, int[] gs)
		{
			int k = -1;
			for (int q = 0; q < length; q++)
			{
				g[q] = squares[start + q * step];
				if (sites != null) gs[q] = sites[start + q * step];
				// An infinite value adds no parabola to the envelope.
				if (double.IsPositiveInfinity(g[q])) continue;

				double s = double.NegativeInfinity;
				while (k >= 0 && (s = ((g[q] + (double)q * q) - (g[v[k]] + (double)v[k] * v[k])) / (2.0 * (q - v[k]))) <= z[k]) k--;
				k++;
				v[k] = q;
				// The first parabola of the envelope reaches left without bound.
				z[k] = k == 0 ? double.NegativeInfinity : s;
			}
			// A line with no finite value is left infinite, and its sites are left unchanged.
			if (k < 0) return;

			int j = 0;
			for (int q = 0; q < length; q++)
			{
				while (j < k && z[j + 1] < q) j++;
				// Example: sites at 0 and 4 with g = 0 give z[1] = 16 / 8 = 2, so q = 3 gets (3 -
				// 4)² = 1 from the site at 4.
				squares[start + q * step] = (double)(q - v[j]) * (q - v[j]) + g[v[j]];
				if (sites != null) sites[start + q * step] = gs[v[j]];
			}
		}
	}
}
