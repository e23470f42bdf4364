using System.Drawing;
using SharpAccessory.Collections;
using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// Encapsulates image analysis process execution parameters.
	/// </summary>
	///
	/// <threadsafety instance="false" static="false" />
	public class ProcessExecutionParams
	{
		#region Fields

		/// <summary>
		/// Represents an ordered list of arguments to use.
		/// </summary>
		private ArgumentCollection arguments;

		/// <summary>
		/// Represents a set of object layers to use.
		/// </summary>
		private ObjectLayerCollection layers;
		
		/// <summary>
		/// Represents the image to work with.
		/// </summary>
		private Bitmap bitmap;
		
		#endregion
		
		
		#region Properties

		/// <summary>
		/// Gets the image to work with.
		/// </summary>
		public virtual Bitmap Bitmap
		{
			// The bitmap is stored as given, so every user of these parameters works on the same
			// image instance.
			get { return bitmap; }
		}

		/// <summary>
		/// Gets an ordered list of arguments to use.
		/// </summary>
		public virtual ArgumentCollection Arguments
		{
			get { return arguments; }
		}

		/// <summary>
		/// Gets a set of object layers to use.
		/// </summary>
		public virtual ObjectLayerCollection Layers
		{
			get { return layers; }
		}
		#endregion

		
		#region (De)Constructor

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ProcessExecutionParams" /> class with the specified
		/// image to work with.
		/// </summary>
		///
		/// <param name="bitmap">The image to load and work with.</param>
		public ProcessExecutionParams(Bitmap bitmap)
		{
			this.bitmap    = bitmap;
			// Arguments and Layers are never built from nothing. Parameters that are not supplied
			// become empty collections.
			this.arguments = new ArgumentCollection(new KeyValuePair[0]);
			this.layers    = new ObjectLayerCollection(new ObjectLayer[0]);
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ProcessExecutionParams" /> class with the specified
		/// image to work with and arguments.
		/// </summary>
		///
		/// <param name="bitmap">The image to load and work with.</param>
		/// <param name="arguments">An ordered list of arguments to use.</param>
		public ProcessExecutionParams(Bitmap bitmap, KeyValuePair[] arguments)
		{
			this.bitmap    = bitmap;
			this.arguments = new ArgumentCollection(arguments);
			this.layers    = new ObjectLayerCollection(new ObjectLayer[0]);
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ProcessExecutionParams" /> class with the specified
		/// image to work with, arguments and layers.
		/// </summary>
		///
		/// <param name="bitmap">The image to load and work with.</param>
		/// <param name="arguments">An ordered list of arguments to use.</param>
		/// <param name="layers">A set of object layers to use.</param>
		public ProcessExecutionParams(Bitmap bitmap, KeyValuePair[] arguments, ObjectLayer[] layers)
		{
			this.bitmap    = bitmap;
			this.arguments = new ArgumentCollection(arguments);
			// The layer array is wrapped in a new collection. ChainExecutor passes its current
			// layer array here for each step.
			this.layers    = new ObjectLayerCollection(layers);
		}
		#endregion
	}
}
