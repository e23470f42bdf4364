using SharpAccessory.Collections;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.ObjectLayerCollection
	/// <summary>
	/// Represents a collection of object layers.
	/// </summary>
	public sealed class ObjectLayerCollection : ReadOnlyCollection<ObjectLayer>
	{	//SharpAccessory.Imaging.Segmentation.ObjectLayerCollection
	
		//
		// Constructors.
		//

		/// <summary>
		/// Initializes a new instance of the ObjectLayerCollection class.
		/// </summary>
		/// <param name="layers">
		/// An array of object layers to add to this collection.
		/// </param>
		public ObjectLayerCollection(ObjectLayer[] layers) : base(layers, true) { }
	}
}
