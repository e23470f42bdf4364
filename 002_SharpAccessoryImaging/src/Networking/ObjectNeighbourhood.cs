using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Networking
{
	/// <summary>
	/// Represents the neighbours of an image object in an <see cref="ObjectNetwork"/>.
	/// </summary>
	public sealed class ObjectNeighbourhood
	{
		private ImageObjectCollection neighbours;

		/// <summary>
		/// Gets the other objects of the network's layer next to the image object.
		/// </summary>
		public ImageObjectCollection Neighbours
		{
			get { return neighbours; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectNeighbourhood"/> class.
		/// </summary>
		/// <param name="neighbours">The neighbours.</param>
		internal ObjectNeighbourhood(ImageObject[] neighbours)
		{
			// The constructor is internal, so neighbourhoods are built only inside this assembly.
			this.neighbours = new ImageObjectCollection(neighbours);
		}
	}
}
