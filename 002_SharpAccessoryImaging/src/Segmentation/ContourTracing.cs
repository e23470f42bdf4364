using System;
using System.Collections.Generic;
using System.Drawing;

using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Represents a class which provides methods to apply the border following
	/// operator to image objects.
	/// </summary>
	/// <remarks>
	/// This class implements the stand-alone tracing algorithm, which is able
	/// to receive only a starting point and a predicate function describing
	/// the constraints of the searched objects.
	/// </remarks>
	public sealed class ContourTracing
	{
		#region Constants

		private const string InvalidSeed = "ContourTracing.InvalidSeed";

		#endregion

		/// <summary>
		/// Calculates the contour of the object containing the specified
		/// <paramref name="seed"/> point.
		/// </summary>
		/// <param name="seed">A point on the border of the searched object.</param>
		/// <param name="maxLength">
		/// The maximum length a contour must not exceed to be detected. If the
		/// traced contour grows longer, <see cref="Contour.Empty"/> is returned.
		/// </param>
		/// <param name="predicate">
		/// A delegate which is called to determine, wether a specified point is
		/// part of the object. The <paramref name="seed"/> must satisfy this
		/// <paramref name="predicate"/>.
		/// </param>
		/// <returns>
		/// A contour object that describes the object found by this method.
		/// If no object was found <see cref="Contour.Empty" /> will be returned.
		/// </returns>
		public Contour Execute(Point seed, int maxLength, Predicate<Point> predicate)
		{
			// For viewing direction i relX[i] and relY[i] define the relative position of the next neighbour.
			int[] relX =
				{
					1, 1, 0, -1, -1, -1, 0, 1
				};
			int[] relY =
				{
					0, 1, 1, 1, 0, -1, -1, -1
				};

			// For viewing direction i, rotateClockWise[i] is the previous direction in the neighbour numbering.
			int[] rotateClockWise =
				{
					7, 0, 1, 2, 3, 4, 5, 6
				};

			// For viewing direction i, rotateCounterClockWise[i] is the next straight direction after i.
			int[] rotateCounterClockWise =
				{
					2, 2, 4, 4, 6, 6, 0, 0
				};

			// For viewing direction i, getPrevNeighbour[i] is the straight direction preceding i,
			// from which the search continues after a diagonal step.
			int[] getPrevNeighbour =
				{
					6, 6, 0, 0, 2, 2, 4, 4
				};

			Accessory.EnsureNotNull("predicate", predicate);
			// The seed is tested before maxLength is validated, so a predicate with side effects
			// always sees the seed first.
			if (!predicate(seed))
				throw new ArgumentException(Internals.Strings[InvalidSeed]);

			Accessory.CheckArgument("maxLength", maxLength, 1, int.MaxValue);

			// Search the clockwise-nearest foreground pixel around the current pixel.
			List<Point> contour = new List<Point>();
			contour.Add(seed);

			int seedX = seed.X;
			int seedY = seed.Y;

			int x1 = seed.X;
			int y1 = seed.Y;

			// -1 matches no direction, so the return-to-seed test cannot succeed before the first
			// step has been recorded.
			int seed2d = -1;
			// Direction 6 is (0, -1), so the search starts by looking at the pixel above.
			int curDir2d = 6;

			bool foundNext;
			do
			{
				foundNext = false;

				// Check neighbour pixels starting at last neighbour.
				int dirCount = 4;
				// Four straight directions, each checked together with the diagonal before it,
				// cover all eight neighbours. If none of them belongs to the object, the seed is
				// an isolated pixel.
				while (dirCount-- > 0)
				{
					Point neighbour = new Point(x1 + relX[curDir2d], y1 + relY[curDir2d]);

					// The neighbour does not belong to the object.
					// Test the next neighbour pixel.
					if (!predicate(neighbour))
					{
						// This maps a straight or diagonal direction to the next straight one; for
						// example, 6 and 7 both map to 0.
						curDir2d = rotateCounterClockWise[curDir2d];
						continue;
					}

					// Examine the diagonal pixel preceding the neighbour.
					int rotCurDir2d = rotateClockWise[curDir2d];
					Point p = new Point(x1 + relX[rotCurDir2d], y1 + relY[rotCurDir2d]);
					if (predicate(p))
					{
						// Found the next border point. Exit if we reached the seed point
						// again in the same direction.
						if (x1 == seedX && y1 == seedY && rotCurDir2d == seed2d)
							break;

						// Remember the direction of the first step.
						if (contour.Count == 1)
							seed2d = rotCurDir2d;

						// After a diagonal step, looking resumes two directions back. For example,
						// stepping along 5 from direction 6 resumes at 4.
						curDir2d = getPrevNeighbour[curDir2d];
						x1 = p.X;
						y1 = p.Y;

						foundNext = true;
						break;
					}

					// The diagonal pixel does not belong to the object. Check, if we
					// followed the border back to our starting point.
					if (x1 == seedX && y1 == seedY && curDir2d == seed2d)
						break;

					// Remember the direction of the first step.
					if (contour.Count == 1)
						seed2d = curDir2d;

					x1 = neighbour.X;
					y1 = neighbour.Y;

					foundNext = true;
					break;
				}

				// This is reached for an isolated seed or on returning to the seed in its first
				// direction. The seed is not appended a second time.
				if (!foundNext)
					return new Contour(contour.ToArray());

				contour.Add(new Point(x1, y1));
			}
			while (contour.Count <= maxLength);

			return Contour.Empty;
		}

		/// <summary>
		/// Calculates the contours of all objects available in the specified
		/// <paramref name="layer"/>.
		/// </summary>
		/// <param name="layer">
		/// An image object layer containing the objects for which contours
		/// should be generated.
		/// </param>
		/// <returns>
		/// An image object layer containing the same objects as the
		/// <paramref name="layer"/> object.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="layer" /> is <see langword="null"/>.
		/// </exception>
		public ObjectLayer Execute(ObjectLayer layer)
		{
			Accessory.EnsureNotNull("layer", layer);

			ImageObject[] newObjects = new ImageObject[layer.Objects.Count];
			IMap map = new Map(layer.Map, true);

			// Each seed is the first pixel of its label in column-major order, i.e. its leftmost
			// and then topmost pixel. That pixel has no pixel of the same label above it or to its
			// left.
			Dictionary<uint, Point> seeds = FindSeeds(map);

			Parallel.For(0, layer.Objects.Count, i =>
				{
					ImageObject obj = layer.Objects[i];
					uint id = obj.Id;

					Contour contour;
					// Objects whose Id does not occur in the map get an empty contour.
					if (seeds.ContainsKey(id))
					{
						Point seed = seeds[id];

						contour = Execute(seed, int.MaxValue, p =>
								{
									return map[p.X, p.Y] == id;
								});
					}
					else
						contour = Contour.Empty;

					// Add all found features to the new contour object.
					var features = obj.Features.ToArray();

					obj = new ImageObject(id, contour, obj.Class);
					obj.Features.AddRange(features);

					// Results are stored by index, so newObjects keeps the order of layer.Objects
					// despite the parallel loop.
					newObjects[i] = obj;
				});

			return new ObjectLayer(map, newObjects, layer.Name);
		}

		/// <summary>
		/// Calculates the test points which are needed if a check for
		/// connectivity between objects should be implemented.
		/// </summary>
		/// <param name="contour">A contour object.</param>
		/// <returns>A point array.</returns>
		public Point[] GetTestPoints(Contour contour)
		{
			Accessory.EnsureNotNull("contour", contour);

			if (contour.IsEmpty)
				return new Point[0];

			// For viewing direction i relX[i] and relY[i] define the relative position of the next neighbour.
			int[] relX =
				{
					1, 1, 0, -1, -1, -1, 0, 1
				};
			int[] relY =
				{
					0, 1, 1, 1, 0, -1, -1, -1
				};

			// For viewing direction i, rotateClockWise[i] is the previous direction in the neighbour numbering.
			int[] rotateClockWise =
				{
					7, 0, 1, 2, 3, 4, 5, 6
				};

			// For viewing direction i, rotateCounterClockWise[i] is the next straight direction after i.
			int[] rotateCounterClockWise =
				{
					2, 2, 4, 4, 6, 6, 0, 0
				};

			// For viewing direction i, getPrevNeighbour[i] is the straight direction preceding i,
			// from which the search continues after a diagonal step.
			int[] getPrevNeighbour =
				{
					6, 6, 0, 0, 2, 2, 4, 4
				};

			List<Point> testPoints = new List<Point>();

			int cCount;
			// For a single point, cCount is 1 and nextPoint is that point again. No neighbour
			// matches, so all eight neighbours are returned.
			if (contour.Length == 1)
				cCount = contour.Length;
			else
				cCount = contour.Length - 1;

			Point curPoint;
			Point nextPoint = contour[0];

			int curDir2D = 6;
			for (int c = 0; c < cCount; c++)
			{
				curPoint = nextPoint;
				// The modulo wraps the final step back to contour[0].
				nextPoint = contour[(c + 1) % cCount];

				int dirCount = 4;
				// This replays the tracing order and collects the neighbours passed over in the
				// direction search between consecutive contour points.
				while (dirCount-- > 0)
				{
					int rotCurDir2D = rotateClockWise[curDir2D];
					Point rotPoint = new Point(
						curPoint.X + relX[rotCurDir2D], curPoint.Y + relY[rotCurDir2D]);
					if (rotPoint == nextPoint)
					{
						curDir2D = getPrevNeighbour[curDir2D];
						break;
					}
					testPoints.Add(rotPoint);

					Point neighbour = new Point(curPoint.X + relX[curDir2D], curPoint.Y + relY[curDir2D]);
					if (neighbour == nextPoint)
						break;
					testPoints.Add(neighbour);

					curDir2D = rotateCounterClockWise[curDir2D];
				}
			}

			return testPoints.ToArray();
		}

		private Dictionary<uint, Point> FindSeeds(IMap map)
		{
			Dictionary<uint, Point> seeds = new Dictionary<uint, Point>();

			int width = map.Width;
			int height = map.Height;
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					uint value = map[x, y];
					if (value == 0)
						continue;
					if (seeds.ContainsKey(value))
						continue;

					seeds.Add(value, new Point(x, y));
				}
			}

			return seeds;
		}
	}
}
