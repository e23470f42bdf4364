#region Using directives


#endregion

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// Represents a process executing an image analysis.
	/// </summary>
	public interface IImageAnalysisProcess
	{
		/// <summary>
		/// Returns the name of the image analysis process.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Indicates whether the analysis reports any progress.
		/// </summary>
		bool ReportsProgress { get; }

		/// <summary>
		/// Indicates whether the analysis can be cancelled.
		/// </summary>
		bool SupportsCancellation { get; }

		/// <summary>
		/// Indicates whether cancellation is pending.
		/// </summary>
		bool IsCancellationPending { get; }

		/// <summary>
		/// Occurs each time the processing progress changes.
		/// </summary>
		event ProcessProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Occurs after the analysis has finished, either because it was completed or cancelled.
		/// </summary>
		event ProcessFinishedEventHandler ProcessFinished;

		/// <summary>
		/// Executes the image analysis, waiting until it is completed or cancelled.
		/// </summary>
		/// <param name="p">
		/// The <see cref="ProcessExecutionParams"/> instance containing all the parameters required for the image analysis to be executed.
		/// </param>
		/// <returns>
		/// A <see cref="ProcessResult"/> object, containing the results for the analysis.
		/// </returns>
		ProcessResult Execute(ProcessExecutionParams p);

		/// <summary>
		/// Executes the image analysis asynchronously.
		/// </summary>
		/// <param name="p">
		/// The <see cref="ProcessExecutionParams"/> instance containing all the parameters required for the image analysis to be executed.
		/// </param>
		void BeginExecute(ProcessExecutionParams p);

		/// <summary>
		/// Sends a request to cancel the executing image analysis.
		/// </summary>
		/// <remarks>
		/// The image analysis can be cancelled only if the SupportsCancellation property is true.
		/// </remarks>
		void Cancel();
	}
}
