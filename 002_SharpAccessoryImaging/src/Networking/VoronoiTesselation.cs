using SharpAccessory.Imaging.Filters;
using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Networking
{
	/// <summary>
	/// Divides the area of an object layer into the cells of its objects: each pixel belongs to the
	/// nearest object pixel (euclidean distance).
	/// </summary>
	public sealed class VoronoiTesselation
	{
		/// <summary>
		/// Gets the map of the cells of an object layer.
		/// </summary>
		/// <param name="layer">The object layer.</param>
		/// <returns>A map of the layer's size in which each pixel holds the id of the nearest object.</returns>
		public IMap GetTesselationMap(ObjectLayer layer)
		{
			Accessory.EnsureNotNull("layer", layer);

			IMap map = layer.Map;
			int width = map.Width;
			int height = map.Height;

			double[] squares = new double[width * height];
			int[] sites = new int[width * height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = y * width + x;
					// Object pixels are the sites; background pixels start infinitely far away.
					squares[i] = map[x, y] != 0 ? 0 : double.PositiveInfinity;
					// Each site starts with its own index, and the transform replaces it with the
					// nearest site's index. Example: width 10 and site 23 decode to (3, 2). If
					// there are no object pixels, every index stays its own and the map stays 0.
					sites[i] = i;
				}
			}
			DistanceTransformation.GetSquaredDistances(squares, sites, width, height);

			Map cells = new Map(width, height);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int site = sites[y * width + x];
					cells[x, y] = map[site % width, site / width];
				}
			}
			return cells;
		}
	}
}
