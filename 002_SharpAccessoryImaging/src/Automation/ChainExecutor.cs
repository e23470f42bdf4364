using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// Runs the chain's steps in order. The layers output by one step become the input layers of
	/// the next, and every step gets the same bitmap.
	/// </summary>
	public sealed class ChainExecutor : LocalProcessBase
	{
		#region Constants

		private const string Executing = "ChainExecutor.Executing";
		
		#endregion
		
		
		#region Fields
		
		/// <summary>
		/// Value for <see cref="LibPath" />.
		/// </summary>
		private string libPath;
		
		/// <summary>
		/// Value for <see cref="Chain" />.
		/// </summary>
		private ImageProcessingChain chain;		
		#endregion
		
		
		#region Properties
		
		/// <summary>
		/// Gets and sets the library path for external C# image analysis libraries.
		/// </summary>
		public string LibPath
		{
			get { return this.libPath; }
			set { this.libPath = value; }
		}

		
		/// <summary>
		/// Gets the inner image processing chain. 
		/// </summary>
		public ImageProcessingChain Chain
		{
			get { return chain; }
		}		
		#endregion
		
		
		#region (De)Constructor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ChainExecutor"/> class.
		/// </summary>
		///
		/// <param name="name">The name of the executor.</param>
		/// <param name="chain">The chain to execute.</param>
		public ChainExecutor(ImageProcessingChain chain, string name)
			: base(name)
		{
			#region Preconditions
			
			Accessory.EnsureNotNull("chain", chain);
			
			#endregion
			

			// do initialization
			this.chain = chain;

			this.SetSupportsCancellation(true);
			this.SetReportsProgress(true);
			
			this.libPath = "";
		}
		#endregion


		#region Methods
		
		public override ProcessResult Execute(ProcessExecutionParams p)
		{
			#region Preconditions

			Accessory.EnsureNotNull("p", p);

			#endregion

			ProcessExecutionParams ep;	// reduce allocation
			ImageProcessingStep step;	// achieve faster looping

			ScriptCompiler compiler = new ScriptCompiler();
			compiler.LibPath = this.libPath;

			int progressRelative;


			// Holds the current layer set. It is replaced after each step, so a step sees only
			// what the previous step returned.
			ObjectLayer[] layers = p.Layers.ToArray();
			for (int i = 0; i < chain.ProcessingSteps.Count; i++)
			{
				// is cancellation pending?
				if (this.IsCancellationPending)
					break;


				// act on this step
				step = chain.ProcessingSteps[i];

				// Null steps are skipped and report no progress.
				if (step == null)
					continue;


				// report execution progress
				progressRelative = i * 100 / chain.ProcessingSteps.Count;
				// Integer percentage of steps started. For example, step index 2 of 5 reports 40
				// here and 60 when it finishes.
				this.ReportProgress
				(
					Internals.Strings[Executing, step.Name],
					progressRelative
				);


				// prepare execution parameters
				ep = new ProcessExecutionParams
				(
					p.Bitmap,
					step.Arguments.ToArray(),
					layers
				);


				// create and execute the step
				ProcessResult result = compiler.CreateProcess(step.Source).Execute(ep);
				if (result != null)
				{
					layers = result.Layers.ToArray();
				}
				else
				{
					// A step that returns null clears all layers instead of keeping the previous
					// ones.
					layers = new ObjectLayer[0];
				}

				// indicate we finished this step
				progressRelative = (i + 1) * 100 / chain.ProcessingSteps.Count;
				this.ReportProgress
				(
					Internals.Strings[Executing, step.Name],
					progressRelative
				);
			}

			// If the loop stops on cancellation, this returns the layers from the last step that
			// completed.
			return new ProcessResult(layers);
		}
		#endregion
	}
}
