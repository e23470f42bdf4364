using SharpAccessory.Collections;

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// This class encapsulates an argument list and a source file to
	/// be executed for a single image processing instance.
	/// </summary>
	///
	/// <remarks>
	/// This class does not support thread safety!
	/// </remarks>
	public sealed class ImageProcessingStep
	{
		#region Fields

		/// <summary>
		/// Value for <see cref="Arguments" />.
		/// </summary>
		private KeyValueCollection arguments;

		/// <summary>
		/// Value for <see cref="Source" />.
		/// </summary>
		private string source;

		/// <summary>
		/// Value for <see cref="Name" />.
		/// </summary>
		private string name;

		#endregion


		#region Properties

		/// <summary>
		/// Gets and sets the name of the step.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Gets and sets the source script file.
		/// </summary>
		public string Source
		{
			get { return source; }
			set { source = value; }
		}


		/// <summary>
		/// Gets a reference to the argument list.
		/// </summary>
		public KeyValueCollection Arguments
		{
			// There is no setter. Callers edit the step's arguments through this live collection.
			get { return arguments; }
		}


		/// <summary>
		/// Gets whether the current instance is null or not.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// Compares against "" only, so a step with a null name or source is never empty.
				// Arguments is never null, because the constructor always creates it.
				return
					name        == "" &&
					source      == "" &&
					arguments.Count == 0;
			}
		}

		#endregion

		
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ImageProcessingStep"/> class
		/// with the specified name and source.
		/// </summary>
		///
		/// <param name="name">The name of the step.</param>
		/// <param name="source">The script source file.</param>
		public ImageProcessingStep(string name, string source) : this(name, source, new KeyValuePair[0])
		{
			// does nothing else
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageProcessingStep"/> class
		/// with the specified name, source and initial arguments.
		/// </summary>
		///
		/// <param name="name">The name of the step.</param>
		/// <param name="source">The script source file.</param>
		/// <param name="arguments">Initial arguments.</param>
		public ImageProcessingStep(string name, string source, KeyValuePair[] arguments)
		{
			this.source  = source;
			this.name    = name;
			
			// The elements are added to a collection owned by the step. The passed array itself is
			// not kept.
			this.arguments = new KeyValueCollection();
			this.arguments.AddRange(arguments);
		}
		
		
		/// <summary>
		/// Gets a new, clean instance of a image processing step.
		/// </summary>
		public static ImageProcessingStep Empty
		{
			// Each access builds a new instance, so callers can modify the result without
			// affecting anyone else.
			get { return new ImageProcessingStep("", "", new KeyValuePair[0]); }
		}
		#endregion


		#region Methods

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		///
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Returns null if the name is null.
			return name;
		}
		#endregion
	}
}
