using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// This class encapsulates image analysis process output.
	/// </summary>
	///
	/// <threadsafety instance="false" static="true" />
	public class ProcessResult
	{
		#region Properties

		/// <summary>
		/// Gets a set of object layers that were created when the image was processed.
		/// </summary>
		public virtual ObjectLayerCollection Layers
		{
			get { return layers; }
		}
		
		#endregion
		

		#region Fields

		/// <summary>
		/// Represents a set of object layer items.
		/// </summary>
		private ObjectLayerCollection layers;

		#endregion


		#region Constructors

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ProcessResult"/> class.
		/// </summary>
		public ProcessResult() : this(new ObjectLayer[0])
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ProcessResult"/> class
		/// with the specified object layers.
		/// </summary>
		///
		/// <param name="layers">
		/// A set of object layer items that were created when the image was 
		/// processed.
		/// </param>
		public ProcessResult(ObjectLayer[] layers)
		{
			#region Preconditions

			// Null is rejected. Pass an empty array for no layers, as the parameterless
			// constructor does.
			Accessory.EnsureNotNull("layers", layers);

			#endregion

			// The array is wrapped in a new collection.
			this.layers = new ObjectLayerCollection(layers);
		}
		#endregion
	}
}
