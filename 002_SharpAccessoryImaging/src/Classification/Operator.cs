#region Using directives


#endregion

namespace SharpAccessory.Imaging.Classification
{
	/// <summary>
	/// Specifies the operator to use when classifying an image object.
	/// </summary>
	public enum Operator
	{
		/// <summary>
		/// Specifies that the value of a feature has to be greater than a certain threshold.
		/// </summary>
		GreaterThan,

		/// <summary>
		/// Specifies that the value of a feature has to be lower than a certain threshold.
		/// </summary>
		LowerThan
	}
}
