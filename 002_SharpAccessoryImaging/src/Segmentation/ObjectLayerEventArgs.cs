using System;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.ObjectLayerEventArgs
	/// <summary>
	/// Provides the layer that rose the event  as additional information.
	/// </summary>
	public class ObjectLayerEventArgs : EventArgs
	{	//SharpAccessory.Imaging.Segmentation.ObjectLayerEventArgs
	
		private ObjectLayer layer;

		/// <summary>
		/// Gets the layer that raised the event.
		/// </summary>
		public ObjectLayer Layer
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayerEventArgs
		
			get { return layer; }
		}

		/// <summary>
		/// Initializes a new instance of the ObjectLayerEventArgs class.
		/// </summary>
		/// <param name="layer">
		/// The object layer that raised this event.
		/// </param>
		public ObjectLayerEventArgs(ObjectLayer layer)
		{	//SharpAccessory.Imaging.Segmentation.ObjectLayerEventArgs
		
			// The layer is stored as given, with no null check.
			this.layer = layer;
		}
	}
}
