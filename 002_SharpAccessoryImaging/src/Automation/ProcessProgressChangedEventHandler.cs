#region Using directives


#endregion

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// Represents the method that will handle the <see cref="IImageAnalysisProcess.ProgressChanged"/> event of an <see cref="IImageAnalysisProcess"/> object.
	/// </summary>
	public delegate void ProcessProgressChangedEventHandler(object sender, ProcessProgressChangedEventArgs e);
}
