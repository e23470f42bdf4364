/*
 * Runs the contour-based segmentation on a synthetic 60x22 image with three bright blobs and
 * compares the pixel counts of the objects in the layers it produces. Each test calls
 * CreatePrimarySegmentation first. Each EvaluateContours call then gives the collected contours
 * new values, and those values decide which contours GetContours and CreateLayer return.
 */
using System.Linq;
using SharpAccessory.Imaging.Filters;
using SharpAccessory.Imaging.Segmentation;
using Xunit;

namespace SharpAccessory.Tests.Imaging
{
    public class ContourBasedSegmentationTests
    {
        // a 6x6 square (contour of 21 points), a 10x10 square (37) and a disc of radius 5, bright on dark
        private static int Blobs(int x, int y)
        {
            bool inside = (x >= 4 && x < 10 && y >= 6 && y < 12) || (x >= 20 && x < 30 && y >= 4 && y < 14) || Images.InDisc(x, y, 45, 10, 5);
            return inside ? 200 : 30;
        }

        /// <summary>
        /// The disc is counted over the same 60x22 grid it is drawn on, so the expected size
        /// matches its rasterised edge.
        /// </summary>
        private static readonly int DiscPixels = Enumerable.Range(0, 60).Sum(x => Enumerable.Range(0, 22).Count(y => Images.InDisc(x, y, 45, 10, 5)));

        /// <summary>
        /// Object order is not fixed, so the pixel counts are sorted before comparison.
        /// </summary>
        private static int[] Sizes(ObjectLayer layer)
        {
            return layer.Objects.Select(o => Images.Count(layer.Map, o.Id)).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void CreatePrimarySegmentation_FindsTheBlobContoursAlsoWithAMaximumLengthOrMinMax()
        {
            var p = Images.Processor(60, 22, Blobs);
            var segmentation = new ContourBasedSegmentation();
            var limited = new ContourBasedSegmentation();
            var minMax = new ContourBasedSegmentation();

            segmentation.CreatePrimarySegmentation(p);
            // A maximum length of 22 keeps the 21-point contour of the 6x6 square and leaves out
            // the 37-point contour and the disc.
            limited.CreatePrimarySegmentation(p, 22);
            minMax.CreatePrimarySegmentation(p, int.MaxValue, true);

            // The 6x6 square has 36 pixels and the 10x10 square has 100.
            var expected = new[] { 36, DiscPixels, 100 }.OrderBy(n => n).ToArray();
            Assert.Equal(expected, Sizes(segmentation.CreateLayer()));
            Assert.Equal(expected, Sizes(minMax.CreateLayer()));
            Assert.Equal(new[] { 36 }, Sizes(limited.CreateLayer()));
            // The first point of every contour lies on a bright pixel of 200, so contours run
            // along the blobs' own pixels.
            Assert.All(segmentation.PrimarySegmentation, data => Assert.Equal(200u, p[data.Contour[0].X, data.Contour[0].Y]));
            Assert.Contains(segmentation.PrimarySegmentation, data => data.Contour.FindBoundingBox() == new System.Drawing.Rectangle(20, 4, 10, 10));
        }

        [Fact]
        public void EvaluateContours_WithAGradientImageOrADelegate_DecidesWhichContoursMakeTheLayer()
        {
            var p = Images.Processor(60, 22, Blobs);
            var gradient = Images.Processor(60, 22, Blobs);
            new SobelEdgeDetector().Execute(gradient);
            var segmentation = new ContourBasedSegmentation();
            segmentation.CreatePrimarySegmentation(p);

            segmentation.EvaluateContours(gradient);
            // Against the Sobel gradient every contour scores between 0.01 and 1, and all of them
            // are returned.
            Assert.All(segmentation.PrimarySegmentation, data => Assert.InRange(data.Value, 0.01, 1));
            Assert.Equal(segmentation.PrimarySegmentation.Count, segmentation.GetContours().Length);

            // Contours of at most 22 points score 0, which drops the 21-point contour of the small
            // square.
            segmentation.EvaluateContours(contour => contour.Length > 22 ? contour.Length : 0);
            Assert.All(segmentation.GetContours(), contour => Assert.True(contour.Length > 22));
            // Only the 37-point contour of the 10x10 square remains with the bounds 31 and 40.
            Assert.Equal(new[] { 100 }, Sizes(segmentation.CreateLayer(31, 40)));
            Assert.Equal(new[] { DiscPixels, 100 }, Sizes(segmentation.CreateLayer()));

            // Only the contour whose map is 6 pixels wide scores positive; the others get −1.
            segmentation.EvaluateContours(data => data.Map.Bounds.Width == 6 ? 1 : -1);
            Assert.Equal(new[] { 36 }, Sizes(segmentation.CreateLayer()));
            // The only kept contour has 21 points, and with the bounds 22 and 40 no object
            // remains.
            Assert.Empty(segmentation.CreateLayer(22, 40).Objects);
        }
    }
}
