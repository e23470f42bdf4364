/*
 * Two keys, each linked by an attribute to an embedded text file.
 */
#region Using directives


using SharpAccessory.Resources;

#endregion

namespace SharpAccessory.Imaging.Resources
{
	internal enum InternalResource
	{
		[EmbeddedResource("English.txt")]
		English,

		[EmbeddedResource("German.txt")]
		German
	}
}
