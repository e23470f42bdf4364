using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Processors;

namespace SharpAccessory.Imaging.Segmentation
{
    /// <summary>
    /// Segments an image using two thresholds (one lower threshold for the objects, one higher threshold for the objects cerrounding environment/bank).
    /// </summary>
    public sealed class ThresholdSegmentation
    {
        /// <summary>
        /// Executes the method and returns an <see cref="ObjectLayer"/> containing the segmented objects in the form of <see cref="ImageObject"/>s.
        /// </summary>
        /// <param name="processor">The <see cref="GrayscaleProcessor"/>containing the image's grayscale.</param>
        /// <returns>An <see cref="ObjectLayer"/> containing the segmented objects in the form of <see cref="ImageObject"/>s.</returns>
        public ObjectLayer Execute(GrayscaleProcessor processor)
        {
            Accessory.EnsureNotNull("processor", processor);

            // The threshold chosen by ThresholdFinder is then used exactly like a caller-supplied
            // one.
            int threshold = new ThresholdFinder().FindOptimalThreshold(processor);
            return Execute(processor, threshold);
        }

        /// <summary>
        /// Executes the method using the specified threshold and returns an <see cref="ObjectLayer"/> containing the segmented objects in the form of <see cref="ImageObject"/>s.
        /// </summary>
        /// <param name="processor">The <see cref="GrayscaleProcessor"/> containing the image's grayscale.</param>
        /// <param name="threshold">The object threshold.</param>
        /// <returns>An <see cref="ObjectLayer"/> containing the segmented objects in the form of <see cref="ImageObject"/>s.</returns>
        public ObjectLayer Execute(GrayscaleProcessor processor, int threshold)
        {
            Accessory.EnsureNotNull("processor", processor);

            int h = processor.Height;
            int w = processor.Width;

            // Create map
            Map map = new Map(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    if (processor[x, y] <= threshold)
                        map[x, y] = 1u;
                    else
                        map[x, y] = 2u;

            // Run connected components analysis
            ConnectedComponentCollector collector = new ConnectedComponentCollector();
            // The collector builds the returned layer's objects from this two-label map.
            ObjectLayer result = collector.Execute(map);
            return result;
        }
    }
}
