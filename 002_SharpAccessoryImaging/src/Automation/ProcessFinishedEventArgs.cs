using System;

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// Encapsulates the data associated to a process finished event.
	/// </summary>
	public class ProcessFinishedEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// Represents the arguments that were produced when processing the image.
		/// </summary>
		private ProcessResult result;

		/// <summary>
		/// Represents the exception that occurred when processing the image.
		/// </summary>
		private Exception exception;

		/// <summary>
		/// Determines whether the execution was cancelled or not.
		/// </summary>
		private bool cancelled;

		#endregion
		
		
		#region Properties

		/// <summary>
		/// Gets whether the image analysis step was cancelled or not.
		/// </summary>
		public bool Cancelled
		{
			get { return cancelled; }
		}

		/// <summary>
		/// Gets the exception that occurred when processing the image.
		/// </summary>
		public Exception Exception
		{
			get { return exception; }
		}

		/// <summary>
		/// Gets the result that was produced when processing the image.
		/// </summary>
		public ProcessResult Result
		{
			get { return result; }
		}

		#endregion


		#region (De)Constructor

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ProcessFinishedEventArgs" /> class with the specified
		/// executions results.
		/// </summary>
		///
		/// <param name="result">The results of image analysis.</param>
		public ProcessFinishedEventArgs(ProcessResult result)
		{
			// Each constructor sets only what it receives. The remaining fields are null or false.
			this.result    = result;
			this.cancelled = false;
			this.exception = null;
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ProcessFinishedEventArgs" /> class with the specified
		/// exception that occurred.
		/// </summary>
		///
		/// <param name="exception">
		/// The exception that occurred when processing the image.
		/// </param>
		public ProcessFinishedEventArgs(Exception exception)
		{
			// Exception outcomes always have a null Result and Cancelled false, so listeners
			// should check Exception before reading Result.
			this.exception = exception;
			this.cancelled = false;
			this.result    = null;
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ProcessFinishedEventArgs" /> class with the specified
		/// cancellation state.
		/// </summary>
		///
		/// <param name="cancelled">Determines whether the execution was cancelled or not.</param>
		public ProcessFinishedEventArgs(bool cancelled)
		{
			// Used for cancellation without a result. Result stays null.
			this.cancelled = cancelled;
			this.exception = null;
			this.result    = null;
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ProcessFinishedEventArgs" /> class with the specified
		/// executions results and cancellation state.
		/// </summary>
		///
		/// <param name="result">The results of image analysis.</param>
		/// <param name="cancelled">Determines whether the execution was cancelled or not.</param>
		public ProcessFinishedEventArgs(ProcessResult result, bool cancelled)
		{
			// LocalProcessBase reports normal completion through this constructor. Cancelled may
			// be true while Result still holds partial output.
			this.cancelled = cancelled;
			this.result    = result;
			this.exception = null;
		}
		#endregion
	}
}
