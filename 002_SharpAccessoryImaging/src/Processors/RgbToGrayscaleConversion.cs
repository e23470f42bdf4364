/*
 * Seven conversion choices: None is 0, and the others follow as 1 to 6.
 */
#region Using directives


#endregion

namespace SharpAccessory.Imaging.Processors
{
	public enum RgbToGrayscaleConversion
	{
		None = 0,
		Mean,
		Weighted,
		JustAlphas,
		JustReds,
		JustGreens,
		JustBlues
	}
}
