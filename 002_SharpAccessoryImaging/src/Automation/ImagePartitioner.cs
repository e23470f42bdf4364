using System;
using System.Collections.Generic;
using System.Drawing;

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// This class divides an image into an array of rectangular blocks forward
	/// enumerated (by calling <see cref="MoveNext" />) from top-left to
	/// bottom-right. This partitioner may be overlapped each tile by specifying
	/// the right parameters.
	/// </summary>
	///
	/// <threadsafety static="true" instance="false" />
	public sealed class ImagePartitioner : IEnumerator<Rectangle>
	{
		#region Constants

		private const string BadOverlap   = "ImagePartitioner.BadOverlap";
		#endregion
		
		
		#region Fields
		
		/// <summary>
		/// Value for <see cref="ImageSize" />.
		/// </summary>
		private Size imageSize;
		
		/// <summary>
		/// Value for <see cref="TileSize" />.
		/// </summary>
		private Size tileSize;

		/// <summary>
		/// Value for <see cref="Overlap" />.
		/// </summary>
		private Size overlap;

		/// <summary>
		/// Value for <see cref="Current" />.
		/// </summary>
		private Rectangle current;

		/// <summary>
		/// Keeps track of state.
		/// </summary>
		private Point index;

		/// <summary>
		/// Determines whether we are at bottom or not.
		/// </summary>
		private bool isBottom;

		/// <summary>
		/// Determines whether we are at right or not.
		/// </summary>
		private bool isRight;

		#endregion
		
		
		#region Properties
		
		/// <summary>
		/// Gets the dimensions of the image to partition.
		/// </summary>
		public Size ImageSize
		{
			get { return imageSize; }
		}

		/// <summary>
		/// Gets the dimensions of each tile (for partitioning).
		/// </summary>
		public Size TileSize
		{
			get { return tileSize; }
		}

		/// <summary>
		/// Gets the dimensions of the overlap between two
		/// consecutive tiles.
		/// </summary>
		public Size Overlap
		{
			get { return overlap; }
		}

		/// <summary>
		/// Gets the current tile rectangle.
		/// </summary>
		public Rectangle Current
		{
			get { return current; }
		}

		/// <summary>
		/// The non-generic Current boxes the rectangle.
		/// </summary>
		object System.Collections.IEnumerator.Current
		{
			get { return current; }
		}

		#endregion


		#region Enumeration Methods

		/// <summary>
		/// Resets the partition state to the first tile.
		/// </summary>
		public void Reset()
		{
			this.current = Rectangle.Empty;
			// X starts at -1 so that the first MoveNext advances to column 0.
			this.index   = new Point(-1, 0);

			this.isBottom = false;
			this.isRight  = false;
		}

		/// <summary>
		/// Moves to the next tile.
		/// </summary>
		///
		/// <returns>
		/// Whether the end of set has been reached or not.
		/// </returns>
		public bool MoveNext()
		{
			// control wheel up to reset counters
			if (isRight && isBottom)
			{
				// State is reset before returning false, so the next MoveNext starts again at the
				// top-left tile.
				Reset();
				return false;
			}


			// if bottom and not right
			// go to next column
			if (isRight)
			{
				// isRight describes the previous tile. Once a row has ended, wrap to column 0 of
				// the next row.
				index.X  = 0;
				index.Y += 1;
			}
			else
			{
				index.X += 1;
			}


			// get rectangle
			current = GetSrcRectangle();


			// check for bounds
			isBottom = (current.Bottom >= imageSize.Height);
			// These flags describe the tile just produced and decide the next move. The last tile
			// is the one that is both rightmost and bottom. Because the test uses >=, a tile that
			// ends exactly on the edge also ends its row or column.
			isRight  = (current.Right  >= imageSize.Width);


			return true;
		}

		#endregion


		#region Methods

		/// <summary>
		/// Gets the source rectangle to be processed
		/// </summary>
		///
		/// <returns>The source rectangle.</returns>
		private Rectangle GetSrcRectangle()
		{
			// Tiles advance by tile size minus overlap. For example, tile 100 with overlap 20
			// gives origins 0, 80, 160. Change requires overlap < tile size, which keeps the step
			// positive so enumeration ends.
			int step_y = tileSize.Height - overlap.Height;
			int step_x = tileSize.Width  - overlap.Width;


			Rectangle result = new Rectangle(
				index.X * step_x,
				index.Y * step_y,
				tileSize.Width,
				tileSize.Height);


			// partial-clipping process for irregular tiles
			if (result.Bottom >= imageSize.Height)
				result.Height = imageSize.Height - result.Y;

			// Edge tiles are clipped to the image. For example, width 250, tile 100 and overlap 20
			// put the third column at x = 160 with width 90.
			if (result.Right >= imageSize.Width)
				result.Width = imageSize.Width - result.X;


			return result;
		}

		/// <summary>
		/// Checks whether overlap dimensions are less than tile size.
		/// </summary>
		///
		/// <param name="tileSize">The dimensions of each tile.</param>
		/// <param name="overlap">The dimensions of the overlap between each tile.</param>
		///
		/// <exception cref="ArgumentException">
		/// If dimensions of the overlap are greater than or equal
		/// to dimensions of each tile.
		/// </exception>
		private void EnsureOverlapLessThanTileSize(Size tileSize, Size overlap)
		{
			// Both overlap dimensions must be strictly smaller than the tile. An equal value would
			// make the step zero.
			if (overlap.Width < tileSize.Width && overlap.Height < tileSize.Height)
				return;


			throw new ArgumentException(Internals.Strings[BadOverlap]);
		}

		#endregion
		
		
		#region (De)Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ImagePartitioner"/> class.
		/// </summary>
		public ImagePartitioner()
		{
			// If Change is never called, the first MoveNext yields one empty rectangle and the
			// next returns false.
			this.imageSize = Size.Empty;
			this.tileSize  = Size.Empty;
			this.overlap   = Size.Empty;
			
			this.current = Rectangle.Empty;
			this.index   = new Point(-1, 0);
		}
		
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ImagePartitioner"/> class
		/// with the specified parameters.
		/// </summary>
		///
		/// <param name="imageSize">The image dimensions to use.</param>
		/// <param name="tileSize">The individual tile dimensions to use.</param>
		/// <param name="overlap">The overlap area between tiles to use.</param>
		///
		/// <exception cref="ArgumentException">
		/// Combination of <paramref name="imageSize" />, <paramref name="tileSize" />,
		/// <paramref name="overlap" /> is mutually exclusive.
		/// </exception>
		public ImagePartitioner(Size imageSize, Size tileSize, Size overlap)
		{
			Change(imageSize, tileSize, overlap);
		}
		
		
		/// <summary>
		/// Changes the specified displacement parameters and resets state.
		/// </summary>
		///
		/// <param name="imageSize">The new image dimensions to use.</param>
		/// <param name="tileSize">The new individual tile dimensions to use</param>
		/// <param name="overlap">The new overlap area between tiles to use</param>
		///
		/// <exception cref="ArgumentException">
		/// Combination of <paramref name="imageSize" />, <paramref name="tileSize" />,
		/// <paramref name="overlap" /> is mutually exclusive.
		/// </exception>
		public void Change(Size imageSize, Size tileSize, Size overlap)
		{
			Accessory.CheckArgument("imageSize.Height", imageSize.Height, 1, int.MaxValue);
			Accessory.CheckArgument("imageSize.Width",  imageSize.Width,  1, int.MaxValue);
			Accessory.CheckArgument("tileSize.Height",  tileSize.Height,  1, int.MaxValue);
			Accessory.CheckArgument("tileSize.Width",   tileSize.Width,   1, int.MaxValue);
			Accessory.CheckArgument("overlap.Height",   overlap.Height,   0, int.MaxValue);
			Accessory.CheckArgument("overlap.Width",    overlap.Width,    0, int.MaxValue);
			
			// Runs after the range checks, so negative or zero sizes are reported by those checks
			// first.
			EnsureOverlapLessThanTileSize(tileSize, overlap);	// weakest argument exception


			this.imageSize = imageSize;
			this.tileSize  = tileSize;
			this.overlap   = overlap;
			
			// Restarts enumeration with the new geometry.
			Reset();
		}
		
		
		/// <summary>
		/// Disposes enumerator instance.
		/// </summary>
		public void Dispose()
		{
			// does nothing
		}
		#endregion
	}
}
