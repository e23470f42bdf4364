namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents a <see cref="Contour"/> object and additional data.
	/// </summary>
	/// <typeparam name="T">
	/// The data type which models additional data associated with a <see cref="Contour"/>.
	/// </typeparam>
	public class ContourDataComposite<T>
	{
		#region Fields

		private Contour contour;
		private T data;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="ContourDataComposite{T}"/>
		/// class.
		/// </summary>
		public ContourDataComposite() : this(null, default(T))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ContourDataComposite{T}"/>
		/// classe using the specified <see cref="Contour"/>.
		/// </summary>
		/// <param name="contour">The <see cref="Contour"/> object.</param>
		public ContourDataComposite(Contour contour) : this(contour, default(T))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ContourDataComposite{T}"/>
		/// class using the specified <see cref="Contour"/> and additional data.
		/// </summary>
		/// <param name="contour">The <see cref="Contour"/> object.</param>
		/// <param name="data">The additional data.</param>
		public ContourDataComposite(Contour contour, T data)
		{
			// There is no null check; the parameterless constructor stores a null contour, so
			// Contour may be null.
			this.contour = contour;
			this.data = data;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the <see cref="Contour"/> object.
		/// </summary>
		public virtual Contour Contour
		{
			// Both properties are virtual, so derived types can change how the contour and the
			// data are stored or validated.
			get { return contour; }
			set { contour = value; }
		}

		/// <summary>
		/// Gets or sets the additional data.
		/// </summary>
		public virtual T Data
		{
			get { return data; }
			set { data = value; }
		}

		#endregion
	}
}
