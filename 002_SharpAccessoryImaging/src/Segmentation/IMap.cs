#region Using directives

using System;

#endregion

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents an unsigned integer map.
	/// </summary>
	public interface IMap : ICloneable, IDisposable
	{
		/// <summary>
		/// Gets or sets the element at the specific location.
		/// </summary>
		/// <param name="x">The x-coordinate of the element.</param>
		/// <param name="y">The y-coordinate of the element.</param>
		uint this[int x, int y]
		{ get; set; }

		/// <summary>
		/// Gets the width of the map.
		/// </summary>
		int Width
		{ get; }

		/// <summary>
		/// Gets the height of the map.
		/// </summary>
		int Height
		{ get; }

		/// <summary>
		/// Gets a value indicating whether the map is read-only.
		/// </summary>
		bool ReadOnly
		{ get; }

		/// <summary>
		/// Gets a value indicating whether the map has been disposed of.
		/// </summary>
		bool IsDisposed
		{
			// Because the map is IDisposable, this lets callers check its state before reading
			// elements, which feature code compares against object ids.
			get;
		}
	}
}
