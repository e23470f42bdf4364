#region Using directives


#endregion

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// Represents the method that will handle the <see cref="IImageAnalysisProcess.ProcessFinished"/> event of an <see cref="IImageAnalysisProcess"/> object.
	/// </summary>
	public delegate void ProcessFinishedEventHandler(object sender, ProcessFinishedEventArgs e);
}
