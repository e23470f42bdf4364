using System.Collections.Generic;
using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Networking
{
	/// <summary>
	/// Represents which objects of a layer are next to each other: two objects are neighbours if
	/// pixels of their ids share an edge in an adjacency map.
	/// </summary>
	public sealed class ObjectNetwork
	{
		private ObjectLayer layer;
		private Dictionary<ImageObject, ObjectNeighbourhood> neighbourhood;

		/// <summary>
		/// Gets the object layer of the network.
		/// </summary>
		public ObjectLayer Layer
		{
			get { return layer; }
		}

		/// <summary>
		/// Gets the neighbourhood of each object of the layer.
		/// </summary>
		public IReadOnlyDictionary<ImageObject, ObjectNeighbourhood> Neighbourhood
		{
			get { return neighbourhood; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNetwork"/> class in which objects are
		/// neighbours if their cells of the layer's <see cref="VoronoiTesselation"/> touch.
		/// </summary>
		/// <param name="layer">The object layer.</param>
		public ObjectNetwork(ObjectLayer layer)
		{
			Accessory.EnsureNotNull("layer", layer);

			// In the tesselation map every pixel holds the id of its nearest object. Objects
			// separated by background can therefore still be neighbours.
			Build(layer, new VoronoiTesselation().GetTesselationMap(layer));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNetwork"/> class in which objects are
		/// neighbours if their pixels touch in the map of another layer; with the layer itself, if
		/// the objects touch.
		/// </summary>
		/// <param name="layer">The object layer.</param>
		/// <param name="adjacencyLayer">The layer whose map gives the adjacency of the ids.</param>
		public ObjectNetwork(ObjectLayer layer, ObjectLayer adjacencyLayer)
		{
			Accessory.EnsureNotNull("layer", layer);
			Accessory.EnsureNotNull("adjacencyLayer", adjacencyLayer);

			Build(layer, adjacencyLayer.Map);
		}

		private void Build(ObjectLayer layer, IMap map)
		{
			this.layer = layer;

			Dictionary<uint, SortedSet<uint>> adjacency = new Dictionary<uint, SortedSet<uint>>();
			for (int y = 0; y < map.Height; y++)
			{
				for (int x = 0; x < map.Width; x++)
				{
					// Only the right and lower neighbours are checked. Connect stores both
					// directions, so every 4-neighbour contact counts once, while a diagonal
					// contact never counts.
					if (x + 1 < map.Width) Connect(adjacency, map[x, y], map[x + 1, y]);
					if (y + 1 < map.Height) Connect(adjacency, map[x, y], map[x, y + 1]);
				}
			}

			neighbourhood = new Dictionary<ImageObject, ObjectNeighbourhood>();
			for (int i = 0; i < layer.Objects.Count; i++)
			{
				ImageObject obj = layer.Objects[i];
				List<ImageObject> neighbours = new List<ImageObject>();
				SortedSet<uint> ids;
				if (adjacency.TryGetValue(obj.Id, out ids))
				{
					foreach (uint id in ids)
					{
						// Ids of the adjacency map without an object in this layer are skipped.
						// The SortedSet yields neighbours in ascending id order.
						if (layer.Objects.Contains(id)) neighbours.Add(layer.Objects.GetObjectById(id));
					}
				}
				// Every object gets an entry, with an empty collection if it touches nothing.
				neighbourhood.Add(obj, new ObjectNeighbourhood(neighbours.ToArray()));
			}
		}

		private static void Connect(Dictionary<uint, SortedSet<uint>> adjacency, uint id1, uint id2)
		{
			// Background and pixels of the same id add no link, so an object is never its own
			// neighbour.
			if (id1 == 0 || id2 == 0 || id1 == id2) return;

			SortedSet<uint> ids;
			if (!adjacency.TryGetValue(id1, out ids)) adjacency.Add(id1, ids = new SortedSet<uint>());
			ids.Add(id2);
			if (!adjacency.TryGetValue(id2, out ids)) adjacency.Add(id2, ids = new SortedSet<uint>());
			ids.Add(id1);
		}
	}
}
