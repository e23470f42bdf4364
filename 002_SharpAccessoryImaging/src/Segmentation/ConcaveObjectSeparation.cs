using System;
using System.Collections.Generic;
using System.Drawing;

using SharpAccessory.Imaging.Classification.Features.Size;
using SharpAccessory.Imaging.Filters;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Math;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Segmentation
{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation
	/// <summary>
	/// Provides a method for the separation of image objects at their concavities.
	/// </summary>
	public sealed class ConcaveObjectSeparation
	{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation.Execute(SharpAccessory.Imaging.Segmentation.ObjectLayer,System.Double,System.Double,System.Boolean)
		/// <summary>
		/// Executes this method on the specified object layer.
		/// </summary>
		/// <param name="layer">
		/// The unprocessed object layer.
		/// </param>
		/// <param name="minDepthRel">
		/// The minimum depth relative to the length of object's maximum
		/// distance to border that is required.
		/// </param>
		/// <param name="minDepthAbs">
		/// The minimum depth that is required.
		/// </param>
		/// <param name="recursive">Whether to re-run this method as long as there
		/// are changes to the result.</param>
		/// <returns>
		/// A new processed object layer.
		/// </returns>
		/// <exception cref="T:System.ArgumentNullException"/>
		/// <exception cref="T:SharpAccessory.ArgumentRangeException"/>
		public ObjectLayer Execute(ObjectLayer layer, double minDepthRel,
			double minDepthAbs, bool recursive)
		{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation
			
			// check arguments
			Accessory.EnsureNotNull("layer", layer);
			Accessory.CheckArgument("minDepthAbs", minDepthAbs, 0,
				double.MaxValue);
			// The relative depth is a fraction of the object's maximum distance to the border, so
			// it must lie in 0..1.
			Accessory.CheckArgument("minDepthRel", minDepthRel, 0, 1);

			int height = layer.Map.Height;
			int width = layer.Map.Width;
			List<Point> completed = new List<Point>();
			bool objectsChanged;
			do
			{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation
				
				objectsChanged = false;
				// Cuts are written into this map rather than into layer.Map. The layer is rebuilt
				// from it only after every object of the pass has been handled.
				Map map = new Map(layer.Map, false);
				double[,] distanceMap;
				// The distance transform is computed only when a relative minimum depth is used,
				// because nothing else reads it.
				if (minDepthRel > 0) distanceMap =
					new DistanceTransformation().Execute(layer);
				else distanceMap = null;
				Parallel.For(0, layer.Objects.Count, delegate(int i)
				{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation
				
					ImageObject imo = layer.Objects[i];
					Contour contour = imo.Contour;

					if (contour.IsEmpty)
						return;

					bool done;
					// Objects are rebuilt on every pass, so an object that got no cut is
					// remembered by the first point of its contour. Objects found in this list are
					// skipped on later passes. The lock is needed because the body runs in
					// parallel.
					lock (completed)
						done = completed.Contains(contour[0]);
					if (done) return;

					double minDepth;
					if (minDepthRel > 0) minDepth = minDepthRel * MaximumDistanceToBorder.GetValue(imo, distanceMap);
					else minDepth = 0;

					// Find all concave points.
					ConcaveContourPoint[] points = ConcaveContourPoint.FindAll(contour);
					int length = points.Length;
					// j stops one before the last point, so k always has a partner to take. With
					// fewer than two points no pair is formed.
					int xL = length - 2;

					// Iterate through all pairs of concave points, fetching the
					// pair that yields the minimum cost computed from the pair's
					// distance, depths and angular deviations.
					double sum;
					double minimum = double.PositiveInfinity;
					ConcaveContourPoint left = null;
					ConcaveContourPoint right = null;
					for (int j = 0; j <= xL; j++)
					{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation
						
						ConcaveContourPoint p1 = points[j];
						if (double.IsNaN(p1.Depth) ||
							p1.Depth < minDepthAbs || p1.Depth < minDepth)
						{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation
				
							continue;
						}

						for (int k = j + 1; k < length; k++)
						{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation
							
							ConcaveContourPoint p2 = points[k];
							if (double.IsNaN(p2.Depth) ||
								p2.Depth < minDepthAbs || p2.Depth < minDepth)
							{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation
						
								continue;
							}
							// Two points of the same concave segment are never paired, so a cut
							// always joins two different concavities.
							if (p1.Segment == p2.Segment) continue;

							// Calculate the distance from p1 to p2
							sum = Geometry.GetDistance(p1.X, p1.Y, p2.X, p2.Y);

							// Calculate the angles from p1 to p2 and from p2 to p1.
							double angle12 = Geometry.GetAngle(p1.X, p1.Y, p2.X, p2.Y);
							double angle21 = Geometry.GetAngle(p2.X, p2.Y, p1.X, p1.Y);

							// Calculate the absolute deviations of angle12 and angle21
							// to the contour segments' slopes.
							double dev1 = Geometry.GetAngleBetween(angle12, p1.Segment.Angle);
							double dev2 = Geometry.GetAngleBetween(angle21, p2.Segment.Angle);

							// The cost averages two shares: the distance relative to distance plus
							// both depths, and the angle deviations relative to 2 * PI. With
							// distance 10, depths 5 and 5, and deviations adding up to PI/2, it is
							// (0.5 + 0.25) / 2 = 0.375. The lowest cost wins.
							sum = (sum / (sum + p1.Depth + p2.Depth) + (dev1 + dev2) /
								(2 * System.Math.PI)) / 2;

							if (sum < minimum)
							{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation
							
								minimum = sum;
								left = p1;
								right = p2;
							}
						}
					}
					bool objectChanged = false;
					if (left != null && right != null)
					{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation
						
						// Draw a line between left and right in the map with fill mode 0.
						double theta = Geometry.GetAngle(left.X, left.Y, right.X, right.Y);
						double distance = Geometry.GetDistance(left.X, left.Y, right.X, right.Y);
						double sin = System.Math.Sin(theta);
						double cos = System.Math.Cos(theta);
						// The cut is walked in steps of one pixel from left. Adding .5 before the
						// cast rounds non-negative coordinates to the nearest pixel.
						for (float d = 0; d <= distance; d++)
						{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation

							int x = (int)(left.X + d * cos + .5);
							int y = (int)(left.Y + d * sin + .5);

							// Only pixels carrying this object's id are cleared, so a cut never
							// removes pixels of another object.
							if (map[x, y] == imo.Id)
							{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation

								map[x, y] = 0;
								objectsChanged = true;
								objectChanged = true;
							}
						}
					}
					if (!objectChanged)
					{	//SharpAccessory.Imaging.Segmentation.ConcaveObjectSeparation
					
						lock (completed)
							completed.Add(imo.Contour[0]);
					}
				});

				// Relabelling the cut map turns each part of a split object into its own object
				// for the next pass.
				layer = new ConnectedComponentCollector().Execute(map);
			} while (recursive && objectsChanged);
			return layer;
		}
	}
}
