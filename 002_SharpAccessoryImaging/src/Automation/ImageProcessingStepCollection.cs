using SharpAccessory.Collections;

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// This class represents a list of
	/// <see cref="ImageProcessingStep" /> instances.
	/// </summary>
	public sealed class ImageProcessingStepCollection: Collection<ImageProcessingStep>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImageProcessingStepCollection"/> class.
		/// </summary>
		public ImageProcessingStepCollection()
		{
			// does nothing
		}
	}
}
