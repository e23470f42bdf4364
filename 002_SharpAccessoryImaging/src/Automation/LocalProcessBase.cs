namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// This class is base for in-process local image analysis
	/// processes, executed on an inner background thread.
	/// </summary>
	public abstract class LocalProcessBase : ImageAnalysisProcessBase
	{
		#region Fields

		/// <summary>
		/// Contains the last executions parameters.
		/// </summary>
		private ProcessExecutionParams executionParams;

		#endregion


		#region (De)Constructor

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="LocalProcessBase" /> class.
		/// </summary>
		///
		/// <param name="name">The name of the process.</param>
		public LocalProcessBase(string name) : base(name)
		{
			// does nothing else
		}

		#endregion
		
		
		#region Methods

		/// <summary>
		/// Begins the local excution process.
		/// </summary>
		///
		/// <param name="executionParams">
		/// The execution parameters to use.
		/// </param>
		public sealed override void BeginExecute(ProcessExecutionParams executionParams)
		{
			// remember the parameters to be able of
			// calling the synchronous method in
			// the inner background thread
			this.executionParams = executionParams;

			// Clears any earlier cancellation request. Otherwise a new run would stop at its first
			// cancellation check.
			ResetIsCancellationPending();
			BeginBackgroundProcess();
		}


		/// <summary>
		/// Defines the background process to be executed when
		/// <see cref="ImageAnalysisProcessBase.BeginBackgroundProcess" /> is called.
		/// </summary>
		protected sealed override void DoBackgroundWork()
		{
			ProcessResult result;
			try
			{
				// Exceptions from Execute reach listeners through the finished event instead of
				// escaping the background thread.
				result = Execute(executionParams);
			}
			catch (System.Exception ex)
			{
				ReportProcessFinished(new ProcessFinishedEventArgs(ex));
				return;
			}

			// Cancelled reflects whether cancellation was pending when Execute returned. The
			// result may then hold partial output.
			ReportProcessFinished(new ProcessFinishedEventArgs(result, IsCancellationPending));
		}
		#endregion
	}
}
