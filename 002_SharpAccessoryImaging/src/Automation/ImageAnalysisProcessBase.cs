using System;
using System.Threading;

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// The base class for all image analysis processes.
	/// </summary>
	public abstract class ImageAnalysisProcessBase : IImageAnalysisProcess
	{
		#region Constants
		
		/// <summary>
		/// The poll interval, in milliseconds, of WaitForBackgroundProcess.
		/// </summary>
		private const int WAIT_TIMEOUT = 1;

		/// <summary>
		/// These are keys into Internals.Strings, not the messages themselves.
		/// </summary>
		private const string CannotCallFromInnerThread = "ImageAnalysisProcessBase.CannotCallFromInnerThread";
		private const string NoThreadStarted           = "ImageAnalysisProcessBase.NoThreadStarted";
		private const string ThreadStarted             = "ImageAnalysisProcessBase.ThreadStarted";
		
		#endregion


		#region Events
		
		/// <summary>
		/// Represents progress changed events.
		/// </summary>
		private ProcessProgressChangedEventHandler progressChanged;

		/// <summary>
		/// Represents process finished events.
		/// </summary>
		private ProcessFinishedEventHandler processFinished;
		
		#endregion

		
		#region Fields
		
		/// <summary>
		/// Value for <see cref="SupportsCancellation" />.
		/// </summary>
		private bool supportsCancellation;

		/// <summary>
		/// Value for <see cref="ReportsProgress" />.
		/// </summary>
		private bool reportsProgress;

		/// <summary>
		/// Value for <see cref="Name" />.
		/// </summary>
		private string name;

		/// <summary>
		/// The inner thread where appropriate methods are invoked.
		/// </summary>
		private Thread thread;

		/// <summary>
		/// Determines whether cancellation is pending.
		/// </summary>
		private bool isCancellationPending;

		#endregion
		
		
		#region Properties

		/// <summary>
		/// Gets the name of the step.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets whether this step reports its execution progress or not.
		/// </summary>
		public bool ReportsProgress
		{
			get { return reportsProgress; }
		}

		/// <summary>
		/// Gets whether this step supports cancellation or not.
		/// </summary>
		public bool SupportsCancellation
		{
			get { return supportsCancellation; }
		}

		/// <summary>
		/// Gets whether cancellation is pending for this step.
		/// </summary>
		public bool IsCancellationPending
		{
			get { return isCancellationPending; }
		}

		#endregion
		
		
		#region Events

		/// <summary>
		/// Occurs when the step's execution progress changes.
		/// </summary>
		public event ProcessProgressChangedEventHandler ProgressChanged
		{
			add    { progressChanged += value; }
			remove { progressChanged -= value; }
		}

		/// <summary>
		/// Occurs when the step has finished its execution.
		/// </summary>
		public event ProcessFinishedEventHandler ProcessFinished
		{
			add
			{
				processFinished += value;
			}
			remove
			{
				processFinished -= value;
			}
		}

		#endregion
		
		
		#region (De)Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageAnalysisProcessBase"/> class
		/// with the specified name.
		/// </summary>
		///
		/// <param name="name">The name of the step.</param>
		public ImageAnalysisProcessBase(string name)
		{
			this.name = name;
			// Both flags are off until a subclass turns them on through SetReportsProgress or
			// SetSupportsCancellation.
			this.supportsCancellation = false;
			this.reportsProgress      = false;
		}

		#endregion
		
		
		#region Methods

		/// <summary>
		/// Executes the process synchronously.
		/// </summary>
		///
		/// <param name="p">The execution parameters to use.</param>
		///
		/// <returns>The result of the process.</returns>
		public abstract ProcessResult Execute(ProcessExecutionParams p);

		/// <summary>
		/// Begins the asynchronous execution of the process.
		/// </summary>
		///
		/// <param name="p">The execution parameters to use.</param>
		public abstract void BeginExecute(ProcessExecutionParams p);


		/// <summary>
		/// Sets this step's cancellation state to pending.
		/// Actual cancellation is protocol dependent and does not guarantee its success.
		/// </summary>
		///
		/// <remarks>
		/// If the current step does not support cancellation, this call has no effect.
		/// </remarks>
		public virtual void Cancel()
		{
			// Only raises a flag, whatever SupportsCancellation says; work stops only where it
			// reads IsCancellationPending. Nothing here clears the flag, so a later run starts
			// cancelled unless ResetIsCancellationPending is called first.
			isCancellationPending = true;
		}

		
		/// <summary>
		/// Sets value for <see cref="ReportsProgress" />.
		/// </summary>
		///
		/// <param name="reportsProgress">
		/// A boolean value indicating whether this step reports its execution progress or not.
		/// </param>
		protected virtual void SetReportsProgress(bool reportsProgress)
		{
			this.reportsProgress = reportsProgress;
		}
		
		/// <summary>
		/// Sets value for <see cref="SupportsCancellation" />.
		/// </summary>
		///
		/// <param name="supportsCancellation">
		/// A boolean value indicating whether this step supports cancellation or not.
		/// </param>
		protected virtual void SetSupportsCancellation(bool supportsCancellation)
		{
			this.supportsCancellation = supportsCancellation;
		}

		
		/// <summary>
		/// Sets value for <see cref="IsCancellationPending" />
		/// to <see langword="false" />.
		/// </summary>
		protected virtual void ResetIsCancellationPending()
		{
			isCancellationPending = false;
		}

		
		/// <summary>
		/// Begins a background process.
		/// </summary>
		///
		/// <exception cref="InvalidOperationException">
		/// And only if a process has already begun.
		/// </exception>
		protected void BeginBackgroundProcess()
		{
			// check thread state
			EnsureNoBackgroundProcessStarted();


			// create and start new thread
			thread = new Thread(new System.Threading.ThreadStart(DoBackgroundWork));
			// The apartment state must be set before Start, because the thread cannot change it
			// once running. STA lets the background work use COM components that need a
			// single-threaded apartment.
			thread.SetApartmentState(ApartmentState.STA);

			// The field now holds the new thread; the previous one may be replaced only once it
			// has reached Stopped.
			thread.Start();
		}

		/// <summary>
		/// Waits for completion of an already started background process.
		/// </summary>
		///
		/// <exception cref="InvalidOperationException">
		/// Probable causes are:
		/// <list type="number">
		/// <item>
		/// If called from internal background thread context. <br />
		/// Revise method invocation on internal methods as appropriate.
		/// </item>
		/// <item>
		/// No process has begun (hence no process to wait for).
		/// </item>
		/// </list>
		/// </exception>
		/// <remarks>
		/// This method performs a time-slice encouraging loop, hanging until
		/// background step finishes. It is not recommended to call it from
		/// main thread, specially not from UI thread.
		/// </remarks>
		protected void WaitForBackgroundProcess()
		{
			// check thread call integrity
			CheckForIllegalThreadCall();

			// check thread state
			EnsureBackgroundProcessStarted();


			// encourage tcs by yielding resources when possible
			while (thread.IsAlive)
				Thread.Sleep(WAIT_TIMEOUT);
		}

		
		/// <summary>
		/// Defines the background process to be executed when
		/// called. It will run on a specialized background thread
		/// so you should check for appropriate thread invocation on
		/// internal methods.
		/// </summary>
		protected virtual void DoBackgroundWork()
		{
			// does nothing
		}


		/// <summary>
		/// Reports the specified process progression level.
		/// </summary>
		///
		/// <param name="text">
		/// The text description for the current state of the process.
		/// </param>
		///
		/// <param name="progressPercentage">
		/// Percentage of total progress already achieved.
		/// </param>
		protected virtual void ReportProgress(string text, double progressPercentage)
		{
			// Overrides of the event-args overload also cover calls made through this one.
			ReportProgress(new ProcessProgressChangedEventArgs(text, progressPercentage));
		}
		
		/// <summary>
		/// Reports the specified process progression level.
		/// </summary>
		///
		/// <param name="e">
		/// The specialized process progressive event data.
		/// </param>
		protected virtual void ReportProgress(ProcessProgressChangedEventArgs e)
		{
			// Handlers run on the calling thread, which is the background thread when called from
			// DoBackgroundWork; UI handlers must marshal to their own thread.
			if (progressChanged != null)
				progressChanged(this, e);
		}
		
		/// <summary>
		/// Reports that the whole process has finished and
		/// determines whether cancellation was pending or not.
		/// </summary>
		///
		/// <param name="e">
		/// The specialized process finished and cancellation event data.
		/// </param>
		protected virtual void ReportProcessFinished(ProcessFinishedEventArgs e)
		{
			// Raised only when a subclass calls it; nothing here raises it when DoBackgroundWork
			// returns.
			if (processFinished != null)
				processFinished(this, e);
		}


		/// <summary>
		/// Ensures main thread is not the current thread.
		/// </summary>
		///
		/// <exception cref="InvalidOperationException">
		/// If called from internal thread context.
		/// </exception>
		private void CheckForIllegalThreadCall()
		{
			// current thread is expected to be the main one
			// otherwise a COM-like cross threading exception rises
			if (!(Thread.CurrentThread == thread))
				return;


			// The background thread would wait on itself and never finish.
			throw new InvalidOperationException(Internals.Strings[CannotCallFromInnerThread]);
		}

		/// <summary>
		/// Ensure that a previous step execution has begun.
		/// </summary>
		private void EnsureBackgroundProcessStarted()
		{
			// A thread that has already finished still counts, so waiting then returns at once.
			if (thread != null)
				return;
			
			
			throw new InvalidOperationException(Internals.Strings[NoThreadStarted]);
		}

		/// <summary>
		/// Ensure that no preceding step execution is running.
		/// </summary>
		private void EnsureNoBackgroundProcessStarted()
		{
			if (thread == null)
				return;

			// thread has already ended so there's no problem anymore
			if (thread.ThreadState == ThreadState.Stopped)
				return;


			// Every state other than exactly Stopped counts as running and is refused.
			throw new InvalidOperationException(Internals.Strings[ThreadStarted]);
		}

		#endregion
	}
}
