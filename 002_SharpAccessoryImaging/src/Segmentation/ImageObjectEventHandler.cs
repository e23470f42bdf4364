#region Using directives


#endregion

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents the method that handles an image object event.
	/// </summary>
	public delegate void ImageObjectEventHandler(object sender, ImageObjectEventArgs e);
}
