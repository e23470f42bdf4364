#region Using directives


#endregion

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents the method that handles an object layer event.
	/// </summary>
	public delegate void ObjectLayerEventHandler(object sender, ObjectLayerEventArgs e);
}
