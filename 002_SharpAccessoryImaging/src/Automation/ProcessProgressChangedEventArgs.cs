using System;

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// Encapsulates the data associated to a process progress change event.
	/// </summary>
	public class ProcessProgressChangedEventArgs : EventArgs
	{
		#region Fields
		
		/// <summary>
		/// Value for <see cref="ProgressPercentage" />.
		/// </summary>
		private double progressPercentage;
		
		/// <summary>
		/// Value for <see cref="Text" />.
		/// </summary>
		private string text;
		#endregion
		
		
		#region Properties
		
		/// <summary>
		/// Gets the progress task that we are in at the moment.
		/// </summary>
		public double ProgressPercentage
		{
			// Stored as a double, so fractional percentages are possible.
			get { return progressPercentage; }
		}
		
		
		/// <summary>
		/// Gets the description of the current state process.
		/// </summary>
		public string Text
		{
			get { return text; }
		}
		#endregion
		
		
		#region (De)Constructor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessProgressChangedEventArgs"/> class with the
		/// specified text description and progress percentage.
		/// </summary>
		///
		/// <param name="text">The text description for the current state of the process.</param>
		/// <param name="progressPercentage">Percentage of total progress already achieved.</param>
		public ProcessProgressChangedEventArgs(string text, double progressPercentage)
		{
			// No range check is made. Keeping the value within 0–100 is up to the caller.
			this.progressPercentage = progressPercentage;
			this.text = text;
		}
		#endregion
	}
}
