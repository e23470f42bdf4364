using SharpAccessory.Imaging.Filters;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Provides methods to refine objects defined as contours.
	/// </summary>
	public sealed class ContourOptimizer
	{
		/// <summary>
		/// Removes pixels (non-compact pixels) from an image space object if
		/// their distance from the object's edge is smaller than a specified
		/// amount of pixels.
		/// </summary>
		/// <param name="layer">The image layer containing the object.</param>
		/// <param name="distance">The minimum distance from edge for compact pixels.</param>
		/// <returns>
		/// An <see cref="ObjectLayer"/> object that represents the refined
		/// object.
		/// </returns>
		/// <remarks>
		/// If a <paramref name="distance"/> is too big the object might be
		/// destroyed completely. A small <paramref name="distance"/> should be
		/// chosen to remove only small undesired parts of the object.
		/// </remarks>
		public ObjectLayer RemoveNonCompactPixels(ObjectLayer layer, int distance)
		{
			Accessory.EnsureNotNull("layer", layer);

			// The work is done on a new map, and the result is relabelled into a new layer.
			Map clone = new Map(layer.Map, false);
			RemoveNonCompactPixels(clone, distance);

			layer = new ConnectedComponentCollector().Execute(clone);
			return layer;
		}

		/// <summary>
		/// Removes pixels (non-compact pixels) from an image space object if
		/// their distance from the object's edge is smaller than a specified
		/// amount of pixels.
		/// </summary>
		/// <param name="map">The map containing the object.</param>
		/// <param name="distance">The minimum distance from edge for compact pixels.</param>
		/// <remarks>
		/// If a <paramref name="distance"/> is too big the object might be
		/// destroyed completely. A small <paramref name="distance"/> should be
		/// chosen to remove only small undesired parts of the object.
		/// </remarks>
		public void RemoveNonCompactPixels(IMap map, int distance)
		{
			Accessory.EnsureNotNull("map", map);
			// With distance 1 the peeling loop does not run, and only pixels whose distance is
			// already 0 are cleared.
			Accessory.CheckArgument("distance", distance, 1, short.MaxValue);

			int width = map.Width;
			int height = map.Height;

			FastDistanceTransformation dt = new FastDistanceTransformation();
			IMap distances = dt.Execute(map);

			// Levels are peeled from distance - 1 down to 1. A pixel at level n whose four
			// neighbours are all at most n drops by one, so narrow parts reach 0 step by step.
			// Lowering pixels in place during the scan lets the drop spread within a single level.
			for (int n = distance - 1; n > 0; n--)
			{
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						uint pL, pU, pR, pD;
						uint p = distances[x, y];

						if (p != n)
							continue;

						pR = distances[x + 1, y];
						pD = distances[x, y + 1];
						pL = distances[x - 1, y];
						pU = distances[x, y - 1];

						if (pU <= n && pR <= n && pD <= n && pL <= n)
							distances[x, y] = (p - 1);
					}
				}
			}

			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					// Pixels whose distance reached 0 are cleared in the caller's map.
					if (distances[x, y] == 0)
						map[x, y] = 0;
				}
			}
		}
	}
}
