using System;
using System.Collections.Generic;
using System.Drawing;
using SharpAccessory.Imaging.Automation;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Performs a chessboard-like segmentation of an image.
	/// </summary>
	public sealed class ChessboardSegmentation
	{
		/// <summary>
		/// Executes the perforation.
		/// </summary>
		/// <param name="imageSize">The size of the image to segment.</param>
		/// <param name="tileSize">The size of a single tile.</param>
		/// <returns>A perforated segmentation layer representing the segmented object list.</returns>
		public ObjectLayer Execute(Size imageSize, Size tileSize)
		{
			ImagePartitioner partitioner = new ImagePartitioner(imageSize, tileSize, Size.Empty);
			List<ImageObject> objects;
			ObjectLayer layer;

			Map map = new Map(imageSize.Width, imageSize.Height);
			// Ids start at 1 because 0 marks background in these maps. Each tile gets the next id,
			// so the n-th tile returned by the partitioner carries id n.
			UInt32 i = 0x00000001;
			objects = new List<ImageObject>();

			while (partitioner.MoveNext())
			{
				Rectangle rect = partitioner.Current;

				for (Int32 y = rect.Y; y < rect.Bottom; y++)
				{
					for (Int32 x = rect.X; x < rect.Right; x++)
					{
						map[x, y] = i;
					}
				}

				// Objects are added in tile order and always carry the same id that was just
				// written into the map.
				objects.Add(new ImageObject(i));
				i++;
			}

			map.Seal();
			layer = new ObjectLayer(map, objects.ToArray());
			layer = new ContourTracing().Execute(layer);

			return layer;
		}
	}
}
