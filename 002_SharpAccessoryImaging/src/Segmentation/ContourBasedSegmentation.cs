using System;
using System.Collections.Generic;
using System.Drawing;

using SharpAccessory.Collections;
using SharpAccessory.Imaging.Analysis;
using SharpAccessory.Imaging.Classification.Features.Gradient;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Threading;

namespace SharpAccessory.Imaging.Segmentation
{
	/// <summary>
	/// Provides methods to apply a contour based segmentation to a grayscale image.
	/// </summary>
	/// <remarks>
	/// The segmentation consists of two steps: First a list of primary contours
	/// have to be found by calling <see cref="CreatePrimarySegmentation"/>. These
	/// contours are then evaluated to determine the similarity of the objects.
	/// Finally the contour elements are joined together to create the final
	/// segmentation by a call to the <see cref="CreateLayer()"/> method.
	/// </remarks>
	public sealed class ContourBasedSegmentation
	{
		#region Inner classes

		/// <summary>
		/// Represents data for each contour which is stored in a
		/// <see cref="ContourDataCollection"/>.
		/// </summary>
		public class ContourData
		{
			private double value;
			private GrayscaleProcessor processor;
			private Contour contour;
			private µMap map;

			/// <summary>
			/// Gets or sets the contour value.
			/// </summary>
			public double Value
			{
				get { return value; }
				set { this.value = value; }
			}

			/// <summary>
			/// Gets the contour.
			/// </summary>
			public Contour Contour { get { return contour; } }
			/// <summary>
			/// Gets the map that covers the filled contour.
			/// </summary>
			public µMap Map { get { return map; } }

			/// <summary>
			/// Gets the processor that was used to create the contour.
			/// </summary>
			public GrayscaleProcessor Processor { get { return processor; } }

			/// <summary>
			/// Initializes a new instance of the <see cref="ContourData"/> class.
			/// </summary>
			/// <param name="contour">The contour.</param>
			/// <param name="map">The map.</param>
			/// <param name="processor">The processor.</param>
			public ContourData(Contour contour, µMap map, GrayscaleProcessor processor)
			{
				Accessory.EnsureNotNull("processor", processor);
				Accessory.EnsureNotNull("contour", contour);
				Accessory.EnsureNotNull("map", map);

				this.processor = processor;
				this.contour = contour;
				this.map = map;

				// Contours start with a positive value, so without an evaluation step CreateLayer
				// and GetContours keep every primary contour.
				value = 1;
			}
		}

		/// <summary>
		/// Represents a collection of <see cref="ContourData"/> items.
		/// </summary>
		public class ContourDataCollection : Collection<ContourData>
		{
		}

		#endregion

		#region Delegates

		/// <summary>
		/// Represents a simple evaluation method which computes an evaluation
		/// score for a single contour.
		/// </summary>
		/// <param name="contour">The contour which should be evaluated.</param>
		/// <returns>The evaluation score of the provided <paramref name="contour"/>.</returns>
		public delegate double Evaluation(Contour contour);
		/// <summary>
		/// Represents an evaluation method which computes an evaluation score
		/// for a single contour.
		/// </summary>
		/// <param name="data">The contour evaluation data.</param>
		/// <returns>The evaluation score of the contour defined by the contour data.</returns>
		/// <remarks>
		/// The difference to the <see cref="Evaluation"/> delegate is, that this
		/// method allows to return the actually evaluated contour data which
		/// are unaltered. It is passed directly to the method.
		/// </remarks>
		public delegate double EvaluationEx(ContourData data);

		#endregion

		#region Fields

		private ContourDataCollection primarySegmentation;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="ContourBasedSegmentation"/>
		/// class.
		/// </summary>
		public ContourBasedSegmentation()
		{
			primarySegmentation = new ContourDataCollection();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the contour data built by the primary segmentation step.
		/// </summary>
		public ContourDataCollection PrimarySegmentation
		{
			get { return primarySegmentation; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates the primary segmentation.
		/// </summary>
		/// <param name="p">The grayscale image.</param>
		/// <remarks>
		/// This method calls <see cref="CreatePrimarySegmentation(GrayscaleProcessor,int)"/>
		/// with a <paramref name="maxContourLength"/> of <see cref="Int32.MaxValue"/>.
		/// </remarks>
		public void CreatePrimarySegmentation(GrayscaleProcessor p)
		{
			CreatePrimarySegmentation(p, Int32.MaxValue);
		}

		/// <summary>
		/// Creates the primary segmentation using the specified maximum contour length.
		/// </summary>
		/// <param name="p">The grayscale image.</param>
		/// <param name="maxContourLength">The maximum length of contours.</param>
		/// <remarks>
		/// This method calls <see cref="CreatePrimarySegmentation(GrayscaleProcessor,int,bool)"/>
		/// with the <paramref name="useMinMax"/> flag set to <see keyword="false"/>.
		/// </remarks>
		public void CreatePrimarySegmentation(GrayscaleProcessor p, int maxContourLength)
		{
			CreatePrimarySegmentation(p, maxContourLength, false);
		}

		/// <summary>
		/// Creates the primary segmentation using the specified maximum contour
		/// length and option <paramref name="useMinMax"/> flag.
		/// </summary>
		/// <param name="p">The grayscale image.</param>
		/// <param name="maxContourLength">
		/// The maximum length of a contour. Contours which are larger are
		/// discarded.
		/// </param>
		public void CreatePrimarySegmentation(GrayscaleProcessor p, int maxContourLength, bool useMinMax)
		{
			Accessory.EnsureNotNull("p", p);
			// maxContourLength must be at least 1; ContourTracing.Execute enforces the same lower
			// bound.
			Accessory.CheckArgument("maxContourLength", maxContourLength, 1, int.MaxValue);

			// Results are appended, not replaced, so repeated calls accumulate contours, possibly
			// from processors of different sizes (see GetSize).
			primarySegmentation.AddRange(FindContours(p, maxContourLength, useMinMax));
		}

		/// <summary>
		/// Evaluates the contours that were detected by primary segmentation
		/// based on a gradient image.
		/// </summary>
		/// <param name="gradientImage">
		/// A grayscale image which is used as gradient image of the original
		/// input image.
		/// </param>
		/// <remarks>Evaluation is done by using the <see cref="ContourValue"/> feature.</remarks>
		public void EvaluateContours(GrayscaleProcessor gradientImage)
		{
			Accessory.EnsureNotNull("gradientImage", gradientImage);

			EvaluateContours(data => ContourValue.GetValue(data.Contour, gradientImage));
		}

		/// <summary>
		/// Evaluates the primary contours by using the evaluation delegate.
		/// </summary>
		/// <param name="evaluation">A delegate which is used to evaluate the contours.</param>
		public void EvaluateContours(Evaluation evaluation)
		{
			Accessory.EnsureNotNull("evaluation", evaluation);

			EvaluateContours(
			    data => evaluation(data.Contour));
		}

		/// <summary>
		/// Evaluates the contours using the specified evaluation delegate.
		/// </summary>
		/// <param name="evaluation">A delegate which is used to evaluate contours.</param>
		public void EvaluateContours(EvaluationEx evaluation)
		{
			Accessory.EnsureNotNull("evaluation", evaluation);

			// Iterations run concurrently. Each one writes only its own item's Value, but the
			// evaluation delegate itself must tolerate parallel calls.
			Parallel.For(0, primarySegmentation.Count, i =>
				{
					ContourData data = primarySegmentation[i];
					data.Value = evaluation(data);
				});
		}

		/// <summary>
		/// Creates an image layer that is the result of the contour merging process.
		/// </summary>
		/// <returns>An image layer that contains the result of the merging process.</returns>
		/// <remarks>
		/// This method merges contours using a length of <c>1</c> as minimum and
		/// <see cref="Int32.MaxValue"/> as maximum contour length.
		/// </remarks>
		public ObjectLayer CreateLayer()
		{
			return CreateLayer(1, int.MaxValue);
		}

		/// <summary>
		/// Creates an image layer which contains the result of the merging process
		/// using the specified contour length criterions.
		/// </summary>
		/// <param name="minContourLength">
		/// The minimum length of a contour which will be regarded as an object
		/// in the final segmentation.
		/// </param>
		/// <param name="maxContourLength">
		/// The maximum length of a contour which will be regarded as an object
		/// in the final segmentation.
		/// </param>
		/// <returns>An image layer that contains the result of the merging process.</returns>
		public ObjectLayer CreateLayer(int minContourLength, int maxContourLength)
		{
			Accessory.CheckArgument("minContourLength", minContourLength, 1, int.MaxValue);
			Accessory.CheckArgument("maxContourLength", maxContourLength, 1, int.MaxValue);

			// This is the largest width and height over all contributing processors; with no
			// primary contours it is 0 by 0.
			Size size = GetSize();

			ContourData[] dataArray = primarySegmentation.ToArray();
			// Highest value first, so where contours overlap the better-scored contour claims the
			// pixels (see the unclaimed-pixel check below).
			Array.Sort(dataArray, (data1, data2) =>
				data1.Value > data2.Value ? -1 : data1.Value < data2.Value ? 1 : 0);

			// Labels start at 1 because 0 marks pixels not covered by any contour.
			uint catIndex = 1;

			IMap map = new Map(size.Width, size.Height);

			foreach (ContourData data in dataArray)
			{
				// The NaN test is needed because NaN <= 0 is false.
				if (data.Value <= 0 || Double.IsNaN(data.Value))
					continue;
				if (data.Contour.Length < minContourLength || data.Contour.Length > maxContourLength)
					continue;

				int bottom = data.Map.Bounds.Bottom;
				int right = data.Map.Bounds.Right;
				int left = data.Map.Bounds.Left;
				for (int y = data.Map.Bounds.Top; y < bottom; y++)
				{
					for (int x = left; x < right; x++)
					{
						if (data.Map[x, y] == 0)
							continue;

						// The first, highest-valued contour to reach a pixel keeps it; later
						// contours only fill pixels that are still 0.
						if (map[x, y] == 0)
							map[x, y] = catIndex;
					}
				}

				// Only accepted contours consume a label, so the labels stay consecutive.
				catIndex++;
			}

			ConnectedComponentCollector collector = new ConnectedComponentCollector();
			return collector.Execute(map);
		}

		/// <summary>
		/// Gets the contours that are regarded as segmented objects.
		/// </summary>
		/// <returns>An array of <see cref="Contour"/>s.</returns>
		public Contour[] GetContours()
		{
			List<Contour> contours = new List<Contour>();

			foreach (ContourData data in primarySegmentation)
			{
				// Same value filter as CreateLayer, but without the length limits and in stored
				// order, which FindContours fills in nondeterministic order.
				if (data.Value <= 0 || Double.IsNaN(data.Value))
					continue;

				contours.Add(data.Contour);
			}

			return contours.ToArray();
		}

		#endregion

		#region Private methods

		private ContourData[] FindContours(GrayscaleProcessor p, int maxContourLength, bool useMinMax)
		{
			EdgeDetector edgeDetector = new EdgeDetector();
			EdgeInfo[] edges = edgeDetector.FindHorizontalEdges(p, 1);

			ContourTracing contourTracer = new ContourTracing();

			List<ContourData> data = new List<ContourData>();

			int height = p.Height;
			int width = p.Width;

			Parallel.For(0, edges.Length, i =>
				{
					EdgeInfo edgeInfo = edges[i];

					uint pixel;
					uint minIntensity;
					uint maxIntensity;
					// Min left of Max means intensity rises to the right, so the object is the
					// brighter side. Its range starts at the pixel of maximum gradient and ends at
					// 255, or at the Max pixel when useMinMax is set. Otherwise the object is the
					// darker side, bounded above by the gradient pixel.
					if (edgeInfo.Min.X < edgeInfo.Max.X)
					{
						minIntensity = p.GetPixel(edgeInfo.MaxGradient.X, edgeInfo.MaxGradient.Y);

						maxIntensity = useMinMax ?
							p.GetPixel(edgeInfo.Max.X, edgeInfo.Max.Y) : 255;
					}
					else
					{
						maxIntensity = p.GetPixel(edgeInfo.MaxGradient.X, edgeInfo.MaxGradient.Y);
						minIntensity = useMinMax ?
							p.GetPixel(edgeInfo.Min.X, edgeInfo.Min.Y) : 0;
					}

					// This is the bounding box of every pixel the predicate accepts. The seed is
					// included because Execute tests it first.
					int xmin = int.MaxValue;
					int ymin = int.MaxValue;
					int xmax = int.MinValue;
					int ymax = int.MinValue;

					Point seed = edgeInfo.MaxGradient;

					Contour contour;
					try
					{
						contour = contourTracer.Execute(seed, maxContourLength, pC =>
							{
								if (pC.X < 0 || pC.Y < 0 || pC.X >= width || pC.Y >= height)
									return false;

								pixel = p.GetPixel(pC.X, pC.Y);

								if (pixel < minIntensity || pixel > maxIntensity)
									return false;

								// Reaching the seed row to the left of the seed abandons this
								// edge. The exception leaves Execute and the catch below skips the
								// edge, so a region is only kept when traced from a seed with no
								// accepted pixel to its left on that row.
								if (pC.Y == seed.Y && pC.X < seed.X)
									throw new OperationCanceledException();

								if (pC.X < xmin)
									xmin = pC.X;
								if (pC.X > xmax)
									xmax = pC.X;
								if (pC.Y < ymin)
									ymin = pC.Y;
								if (pC.Y > ymax)
									ymax = pC.Y;

								return true;
							});
					}
					catch (OperationCanceledException)
					{
						return;
					}

					// Empty means the border grew longer than maxContourLength.
					if (contour.IsEmpty)
						return;

					// The seed must lie in the middle third of the vertical extent, using integer
					// division. Example: ymin 10 and ymax 40 give a third of 10, so seed.Y must be
					// within 20..30.
					if (seed.Y < ymin + (ymax - ymin) / 3)
						return;
					if (seed.Y > ymax - (ymax - ymin) / 3)
						return;

					var properties = ContourProperties.FromContour(contour);
					if (properties.Area < 0)
						return;

					// Width and height add 1 because xmax and ymax are inclusive; xmin 3 and xmax
					// 7 give a width of 5.
					Rectangle r = new Rectangle(xmin, ymin, xmax - xmin + 1, ymax - ymin + 1);

					µMap map = new µMap(width, height, r);
					contour.Fill(map, 1, true);

					// List<T> is not safe for concurrent Add, so the lock serialises the parallel
					// iterations.
					lock (data)
						data.Add(new ContourData(contour, map, p));
				});

			return data.ToArray();
		}

		private Size GetSize()
		{
			int height = 0;
			int width = 0;

			foreach (ContourData data in primarySegmentation)
			{
				GrayscaleProcessor p = data.Processor;

				if (p.Height > height)
					height = p.Height;
				if (p.Width > width)
					width = p.Width;
			}

			return new Size(width, height);
		}

		#endregion
	}
}
