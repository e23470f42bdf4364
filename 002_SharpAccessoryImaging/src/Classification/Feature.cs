/*
 * Holds one named numeric measurement, fixed at construction and exposed through virtual getters
 * that subclasses may override.
 */
namespace SharpAccessory.Imaging.Classification
{
	public class Feature
	{
		private double value;
		private string name;
		//---------------------------------------------------------------------
		public virtual string Name { get { return this.name; } }
		//---------------------------------------------------------------------
		public virtual double Value { get { return this.value; } }
		//---------------------------------------------------------------------
		public Feature(string name, double value)
		{
			this.value = value;
			this.name = name;
		}
		//---------------------------------------------------------------------
		public override string ToString()
		{
			// Rounds to at most two decimals in the current culture: name Area with 12.345 gives
			// Area=12.35, and 3.0 gives Area=3.
			return name + "=" + value.ToString("0.##");
		}
		//---------------------------------------------------------------------
	}
}
