/*
 * Holds a classification label made of a name and a display color, both settable after
 * construction. Samples, rules and votes point at Class instances, and the file readers match
 * labels by name.
 */
using System.Drawing;

namespace SharpAccessory.Imaging.Classification
{
	public class Class
	{
		private string name;
		private Color color;
		//---------------------------------------------------------------------
		public string Name { get { return name; } set { name = value; } }
		public Color Color { get { return color; } set { color = value; } }
		//---------------------------------------------------------------------
		public Class()
		{
			color = Color.Black;
			name = "";
		}
		//---------------------------------------------------------------------
		public Class(string name, Color color)
		{
			this.color = color;
			this.name = name;
		}
		//---------------------------------------------------------------------
		public override string ToString()
		{
			// Name can be set to null through the property, so ToString returns a placeholder
			// rather than null.
			if (name == null) return "<null>";
			else return name;
		}
		//---------------------------------------------------------------------
	}
}
