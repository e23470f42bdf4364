using System;
using System.Collections.Generic;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Extracts connected components out of an ID map.
	/// This labelling algorithm uses a UnionFind data structure.
	/// </summary>
	public sealed class ConnectedComponentCollector
	{
		/// <summary>
		/// Executes the labelling algorithm on the specified id-map.
		/// </summary>
		/// <param name="map">An id-map.</param>
		/// <returns>A labelled image map containing connected components.</returns>
		public ObjectLayer Execute(IMap map)
		{
			Accessory.EnsureNotNull("map", map);

			Int32 h = map.Height;
			Int32 w = map.Width;
			UInt32[,] layerData = new UInt32[w, h];
			// Slot 0 is a placeholder, so label n is stored at parents[n]. Labels start at 1
			// because 0 means background.
			List<UInt32> parents = new List<UInt32>() { 0 };
			UInt32 current = 0;
			ObjectLayer layer;

			// 1st Sweep.
			for (Int32 y = 0; y < h; y++)
			{
				for (Int32 x = 0; x < w; x++)
				{
					UInt32 value = map[x, y];
					if (value != 0)
					{
						// Only the left and upper neighbours are examined, so components are
						// 4-connected. Pixels join only if their input ids are equal, which keeps
						// touching regions with different ids apart.
						UInt32 vl = map[x - 1, y]; //value left to this pixel
						UInt32 vu = map[x, y - 1]; //value up to this pixel
						Boolean lEqual = value == vl;
						Boolean uEqual = value == vu;

						if (!lEqual && !uEqual)
						{
							// neighbours differ from this pixel, create a new label
							// it is a 'single pixel' so far
							current++;
							layerData[x, y] = current;

							// add label to the parents list
							parents.Add(current);
						}
						else if (lEqual && uEqual)
						{
							// both neighbours are in the same component
							// thus this pixel joins both labels.
							UInt32 l = layerData[x - 1, y];
							UInt32 u = layerData[x, y - 1];

							// Follow the labels back to their root node
							while (parents[(Int32)l] != l)
							{ l = parents[(Int32)l]; }

							while (parents[(Int32)u] != u)
							{ u = parents[(Int32)u]; }

							// Link the root of the upper label to the root of the left label.
							parents[(Int32)u] = l;

							// set also the value in the layerData, but root only,
							// so only one lookup has to be done for connectivity
							layerData[x, y] = l;
						}
						else if (lEqual)
						{
							// the left pixel belongs to the same component
							// take its label
							UInt32 l = layerData[x - 1, y];
							layerData[x, y] = l;
						}
						else if (uEqual)
						{
							// the upper pixel belongs to the same component
							// take its label
							UInt32 u = layerData[x, y - 1];
							layerData[x, y] = u;
						}
					}
				}
			}

			// resolve every label to its root label
			for (UInt32 i = 1; i < parents.Count; i++)
			{
				// After this loop every entry points directly at its root, so the second sweep
				// needs one lookup per pixel.
				UInt32 j = i;
				while (parents[(Int32)j] != j)
				{
					j = parents[(Int32)j];
				}
				parents[(Int32)i] = j;
			}

			// 2nd sweep.
			for (Int32 y = 0; y < h; y++)
			{
				for (Int32 x = 0; x < w; x++)
				{
					UInt32 value = layerData[x, y];
					if (value != 0)
					{
						layerData[x, y] = parents[(Int32)value];
					}
				}
			}

			// obtain label data and create image objects from this
			map = new Map(layerData, true);
			List<ImageObject> objects = new List<ImageObject>();

			for (UInt32 i = 1; i < parents.Count; i++)
			{
				// Only roots become objects, so output ids can have gaps. For example, labels 1, 2
				// and 3 with 2 merged into 1 give objects 1 and 3.
				if (parents[(Int32)i] == i)
				{
					objects.Add(new ImageObject(parents[(Int32)i]));
				}
			}

			// perform contour tracing
			layer = new ObjectLayer(map, objects.ToArray());
			layer = new ContourTracing().Execute(layer);

			return layer;
		}
	}
}
