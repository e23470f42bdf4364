using System;
using System.Drawing;

namespace SharpAccessory.Imaging.Filters
{
	/// <summary>
	/// The base class for all filter objects.
	/// </summary>
	///
	/// <threadsafety instance="false" static="true" />
	public abstract class FilterBase
	{
		#region Constants

		private const string NonOddKernel = "FilterBase.NonOddKernel";
		
		/// <summary>
		/// Maximum kernel size for any filter.
		/// </summary>
		private static readonly Size MAX_KERNEL = new Size(99, 99);

		/// <summary>
		/// Minimum kernel size for any filter.
		/// </summary>
		private static readonly Size MIN_KERNEL = new Size( 3,  3);

		#endregion


		///
		/// <summary>
		/// Ensures the specified kernel size is valid for filtering. That is
		/// <see cref="MIN_KERNEL"/> &#8804; <paramref name="kernel" /> &#8804;
		/// <see cref="MAX_KERNEL"/>.
		/// </summary>
		///
		/// <param name="kernel">The kernel size.</param>
		///
		protected void EnsureValidKernelSize(Size kernel)
		{
			// Odd sizes give the kernel a centre pixel. Oddness is checked first, so an even size
			// such as 100 reports the odd-size error rather than the range error.
			if (kernel.Width % 2 == 0 || kernel.Height % 2 == 0)
				throw new ArgumentException(Internals.Strings[NonOddKernel], "kernel");
			
			// Inclusive range 3–99 in each dimension.
			Accessory.CheckArgument("kernel.Height", kernel.Height, MIN_KERNEL.Height, MAX_KERNEL.Height);
			Accessory.CheckArgument("kernel.Width",  kernel.Width,  MIN_KERNEL.Width,  MAX_KERNEL.Width);
		}
	}
}
