/*
 * Tests segmentation and contour tools on small synthetic gray images and label maps. Threshold,
 * watershed, chessboard and connected-component segmentation each build an ObjectLayer whose Map
 * holds an object id per pixel, with 0 for none. Contour tracing, concave separation,
 * foreground/background balancing, filling, shape measures and rendering then work on such layers.
 * Sizes counts each object's pixels in the map and sorts the counts, so the assertions don't
 * depend on which id an object gets.
 */
using System;
using System.Drawing;
using System.Linq;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Imaging.Segmentation;
using Xunit;

namespace SharpAccessory.Tests.Imaging
{
    public class SegmentationTests
    {
        /// <summary>
        /// A 4×4 square (x 2–5, y 2–5) and a 6×5 rectangle (x 10–15, y 3–7) at 200 on a background
        /// of 20. In a 20×10 image this leaves 200 − 16 − 30 = 154 background pixels.
        /// </summary>
        private static readonly Func<int, int, int> TwoSquares =
            (x, y) => (x >= 2 && x < 6 && y >= 2 && y < 6) || (x >= 10 && x < 16 && y >= 3 && y < 8) ? 200 : 20;

        private static int[] Sizes(ObjectLayer layer)
        {
            // Sorting ascending makes the result independent of object order and id values.
            return layer.Objects.Select(o => Images.Count(layer.Map, o.Id)).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void ThresholdSegmentation_WithAGivenOrTheOptimalThreshold_SeparatesBrightFromDark()
        {
            var p = Images.Processor(20, 10, TwoSquares);

            var given = new ThresholdSegmentation().Execute(p, 100);
            // Without a threshold argument the threshold is computed, and it must separate the
            // same regions as 100.
            var optimal = new ThresholdSegmentation().Execute(p);

            Assert.Equal(new[] { 16, 30, 154 }, Sizes(given));
            Assert.Equal(new[] { 16, 30, 154 }, Sizes(optimal));
            Assert.All(given.Objects, o => Assert.False(o.Contour.IsEmpty));
            // At 250 no pixel is above the threshold, so the whole image forms a single object.
            Assert.Single(Sizes(new ThresholdSegmentation().Execute(p, 250)));
        }

        [Fact]
        public void WatershedSegmentation_SplitsTwoBasinsAtTheirRidge()
        {
            // The gray value is 20 times the distance to the nearer of columns 5 and 15, giving
            // two valleys with a ridge of 100 at x = 10. Columns 2 and 18 lie in different
            // valleys.
            var p = Images.Processor(21, 9, (x, y) => System.Math.Min(System.Math.Abs(x - 5), System.Math.Abs(x - 15)) * 20);

            var layer = new WatershedSegmentation().Execute(p);

            Assert.Equal(2, layer.Objects.Count);
            Assert.NotEqual(layer.Map[2, 4], layer.Map[18, 4]);
            Assert.NotEqual(0u, layer.Map[2, 4]);
            Assert.NotEqual(0u, layer.Map[18, 4]);
        }

        [Fact]
        public void ChessboardSegmentation_TilesTheImage()
        {
            var layer = new ChessboardSegmentation().Execute(new Size(10, 6), new Size(4, 4));

            // Tiles of 4×4 over 10×6 leave column widths 4, 4, 2 and row heights 4, 2. That gives
            // tiles of 16, 16, 8, 8, 8 and 4 pixels.
            Assert.Equal(new[] { 4, 8, 8, 8, 16, 16 }, Sizes(layer));
            // The 2×2 corner tile starts at (8,4) and contains (9,5).
            Assert.Equal(new Rectangle(8, 4, 2, 2), layer.Objects.Single(o => o.Id == layer.Map[9, 5]).Contour.FindBoundingBox());
        }

        [Fact]
        public void ConnectedComponentCollector_LabelsEachFourConnectedComponent()
        {
            // Digits are labels and dots are empty; rows run top to bottom and the map is indexed
            // as [x, y].
            var map = Images.Map("11.22",
                                 "1.2.2",
                                 ".2...",
                                 "11111");

            var layer = new ConnectedComponentCollector().Execute(map);

            // The 2 at (2,1) and the 2 at (1,2) touch only diagonally, so they become separate
            // one-pixel components. The bottom row of 1s is not 4-connected to the top-left 1s, so
            // it is a separate five-pixel component.
            Assert.Equal(new[] { 1, 1, 3, 3, 5 }, Sizes(layer));
            Assert.Equal(layer.Map[0, 0], layer.Map[0, 1]);
            Assert.NotEqual(layer.Map[0, 0], layer.Map[0, 3]);
        }

        [Fact]
        public void ContourTracing_FromASeedTracesTheBorderClockwiseAndClosed()
        {
            var tracing = new ContourTracing();
            // A 3×2 block of pixels, x from 1 to 3 and y from 1 to 2.
            Predicate<Point> inside = p => p.X >= 1 && p.X <= 3 && p.Y >= 1 && p.Y <= 2;

            var contour = tracing.Execute(new Point(1, 1), int.MaxValue, inside);

            // The trace runs along the top to the right, back along the bottom, and ends on the
            // seed again.
            Assert.Equal(new[] { new Point(1, 1), new Point(2, 1), new Point(3, 1), new Point(3, 2), new Point(2, 2), new Point(1, 2), new Point(1, 1) },
                         contour.GetPoints());
            // With 3 as the second argument instead of int.MaxValue, no contour is returned for
            // this six-step border.
            Assert.True(tracing.Execute(new Point(1, 1), 3, inside).IsEmpty);
            // A seed that lies outside the region is rejected.
            Assert.Throws<ArgumentException>(() => tracing.Execute(new Point(0, 0), 10, inside));
            var testPoints = tracing.GetTestPoints(contour);
            // The test points lie just outside the border, such as (2,0) above the block and (4,2)
            // to its right.
            Assert.Contains(new Point(2, 0), testPoints);
            Assert.Contains(new Point(4, 2), testPoints);
            Assert.DoesNotContain(testPoints, inside);
        }

        [Fact]
        public void ContourTracing_OfALayerTracesEveryObjectAndKeepsItsFeatures()
        {
            // Object 1 is an L of three pixels and object 2 is two pixels at (2,1) and (3,1).
            var map = Images.Map("11..",
                                 "1.22");
            var objects = new[] { new ImageObject(1), new ImageObject(2) };
            objects[0].Features.Add(new SharpAccessory.Imaging.Classification.Feature("f", 3));

            var layer = new ContourTracing().Execute(new ObjectLayer(map, objects));

            Assert.Equal(new[] { new Point(0, 0), new Point(1, 0), new Point(0, 1), new Point(0, 0) }, layer.Objects[0].Contour.GetPoints());
            Assert.Equal(3, layer.Objects[0].Features["f"].Value);
            // The two-pixel object yields a contour of length 3.
            Assert.Equal(3, layer.Objects[1].Contour.Length);
        }
    
        /// <summary>
        /// 10×7 L shape: three full rows (30 pixels) plus three columns over four rows (12 pixels),
        /// 42 in all, with its inner corner at (3,3).
        /// </summary>
        private static readonly string[] LShape =
        {
            "1111111111",
            "1111111111",
            "1111111111",
            "111.......",
            "111.......",
            "111.......",
            "111.......",
        };

        [Fact]
        public void ConcaveObjectSeparation_CutsTwoTouchingDiscsAtTheirNeck()
        {
            var layer = Images.TwoOverlappingDiscs();

            // The input layer stays one object, while the result splits it at the neck. With 20
            // instead of 2 as the third argument, the discs stay joined.
            var separated = new ConcaveObjectSeparation().Execute(layer, 0, 2, false);

            Assert.Single(layer.Objects);
            Assert.Equal(2, separated.Objects.Count);
            Assert.NotEqual(separated.Map[12, 12], separated.Map[27, 12]);
            Assert.Single(new ConcaveObjectSeparation().Execute(layer, 0, 20, false).Objects);
        }

        [Fact]
        public void ForegroundBackgroundBalancer_DropsObjectsThatLookLikeTheBackground()
        {
            // Objects 1 and 2 are 2×2 blocks and object 3 is a 3×2 block.
            var map = Images.Map("..........",
                                 ".11...22..",
                                 ".11...22..",
                                 "..........",
                                 "...333....",
                                 "...333....",
                                 "..........");
            var layer = Images.Layer(map);
            // Objects 1 and 2 are dark (30); object 3 is as bright as the background (220).
            var bitmap = Images.Gray(10, 7, (x, y) => map[x, y] == 1 || map[x, y] == 2 ? 30 : 220);
            var kept = new uint[] { 1, 2 };

            using (var p = new BitmapProcessor(bitmap))
                Assert.Equal(kept, new ForegroundBackgroundBalancer().Execute(layer, p, 0, true).Objects.Select(o => o.Id).OrderBy(i => i));
            var gray = new GrayscaleProcessor(bitmap, RgbToGrayscaleConversion.Mean);
            Assert.Equal(kept, new ForegroundBackgroundBalancer().Execute(layer, gray, 1, false).Objects.Select(o => o.Id).OrderBy(i => i));
        }

        [Fact]
        public void ObjectLayer_DerivedLayersImagesSamplesAndClassification()
        {
            // Object 1 has 4 pixels, object 2 has 6 and object 3 has 1.
            var layer = Images.Layer("11.222.3",
                                     "11.222..",
                                     "........");
            var cls = new SharpAccessory.Imaging.Classification.Class("big", Color.Red);
            SharpAccessory.Imaging.Classification.Features.Size.ObjectPixels.ProcessLayer(layer);
            layer.Objects.GetObjectById(2).Class = cls;

            // With bounds 2 and 4 only the 4-pixel object passes; sizes 1 and 6 fall outside.
            Assert.Equal(new uint[] { 1 }, layer.CreateAbove("ObjectPixels", 2, 4, false).Objects.Select(o => o.Id));
            var negated = layer.CreateAbove("ObjectPixels", 2, 4, true);
            Assert.Equal(new uint[] { 2, 3 }, negated.Objects.Select(o => o.Id).OrderBy(i => i));
            // The negated layer clears the pixels of the dropped object 1 in its map as well.
            Assert.Equal(0u, negated.Map[0, 0]);
            Assert.Equal(new uint[] { 2 }, layer.CreateAbove(o => o.Class == cls).Objects.Select(o => o.Id));

            // Each pixel of the map image reads back as its object id, with 0 between objects.
            using (var image = layer.CreateMapImage())
            using (var p = new BitmapProcessor(image))
                Assert.Equal(new uint[] { 1, 1, 0, 2, 2, 2, 0, 3 }, Enumerable.Range(0, 8).Select(x => p[x, 0]));
            // Every pixel of the 3×2 object 2 lies on its border, so the contour image holds 2 at
            // all six of them.
            using (var image = layer.CreateContourImage())
            using (var p = new BitmapProcessor(image))
                Assert.Equal(new uint[] { 2, 2, 2, 2, 2, 2 }, new[] { p[3, 0], p[4, 0], p[5, 0], p[3, 1], p[4, 1], p[5, 1] });

            var samples = layer.CreateLearningSamples();
            // One sample per object in id order; objects without a class appear as "<null>".
            Assert.Equal(new[] { "<null>", "big", "<null>" }, samples.Select(s => s.Class.Name));
            Assert.Equal(6, samples[1].Features["ObjectPixels"].Value);
            Assert.Equal(new[] { null, cls }, layer.FindContainedClasses());
            Assert.Equal(new[] { "ObjectPixels" }, layer.FindContainedFeatures());

            layer.RemoveFeature("ObjectPixels");
            layer.ResetClassification();
            Assert.Empty(layer.FindContainedFeatures());
            Assert.All(layer.Objects, o => Assert.Null(o.Class));
        }

        [Fact]
        public void ContourFill_FillsTheObjectAndItsHolesButNotItsBays()
        {
            // The ring holds 15 labelled pixels and encloses five empty ones, so filling its
            // contour covers the whole 5×4 box of 20 pixels.
            var ring = Images.Layer("11111",
                                    "1...1",
                                    "1.1.1",
                                    "11111");
            var bay = Images.Layer(LShape);
            var map = new Map(5, 4);
            var bayMap = new Map(10, 7);
            var micro = new µMap(10, 7, new Rectangle(0, 0, 5, 7));

            Assert.Equal(20, ring.Objects[0].Contour.Fill(map, 7, false));
            Assert.Equal(20, Images.Count(map, 7));
            // The fill covers the L's 42 pixels but leaves its bay, such as (5,5), empty.
            Assert.Equal(42, bay.Objects[0].Contour.Fill(bayMap, 1, true));
            Assert.Equal(0u, bayMap[5, 5]);
            // The µMap covers a 10×7 area through a 5×7 rectangle. (4,1) and (1,6) are L pixels
            // inside that rectangle.
            bay.Objects[0].Contour.Fill(micro, 1, true);
            Assert.Equal(1u, micro[4, 1]);
            Assert.Equal(1u, micro[1, 6]);
        }

        [Fact]
        public void ShapeProperties_OfHullContourEllipseAndConcavities()
        {
            var contour = Images.Layer(LShape).Objects[0].Contour;
            var bar = Images.Layer("111111111",
                                   "111111111",
                                   "111111111").Objects[0].Contour;

            var hull = ConvexHull.FromContour(contour);
            Assert.Equal(new Rectangle(0, 0, 10, 7), hull.FindBoundingBox());
            Assert.True(hull.Contains(0, 6));
            Assert.False(hull.Contains(2, 3));
            Assert.Equal(new Rectangle(0, 0, 1, 3), ConvexHull.FromContour(Images.Layer("1", "1", "1").Objects[0].Contour).FindBoundingBox());
            var hullProperties = ConvexHullProperties.FromConvexHull(hull);
            var properties = ContourProperties.FromContour(contour);
            // The bar's 9×3 pixel centres span 8 × 2 = 16. Reversing the point order flips the
            // sign, so the area is signed by direction.
            Assert.Equal(16, ContourProperties.FromContour(bar).Area);
            Assert.Equal(-16, ContourProperties.FromContour(new Contour(bar.GetPoints().Reverse().ToArray())).Area);
            Assert.True(hullProperties.Area > properties.Area && properties.Area > 0);
            // The L's bay makes it less convex than the straight bar.
            Assert.True(properties.Convexity < ContourProperties.FromContour(bar).Convexity);

            var ellipse = CorrespondingEllipse.FromContour(bar);
            // A 9×3 bar gives an ellipse lying along x; swapping x and y turns it upright at ±π/2.
            // A 3×3 square is expected to report angle 0.
            Assert.True(ellipse.MajorAxis > 2 * ellipse.MinorAxis);
            Assert.Equal(0, ellipse.Angle, 3);
            var upright = CorrespondingEllipse.FromContour(new Contour(bar.GetPoints().Select(p => new Point(p.Y, p.X)).ToArray()));
            Assert.Equal(System.Math.PI / 2, System.Math.Abs(upright.Angle), 3);
            Assert.Equal(0, CorrespondingEllipse.FromContour(Images.Layer("111", "111", "111").Objects[0].Contour).Angle, 3);

            var segment = Assert.Single(ConcaveContourSegment.FindAll(contour));
            // The L has one concave segment, centred at the contour point next to its inner
            // corner.
            Assert.Equal(new Point(3, 2), contour[segment.Center]);
            var points = ConcaveContourPoint.FindAll(contour);
            Assert.Equal(segment.GetPoints().Length, points.Length);
            // The concave points match the segment's points, and the deepest of them has the
            // segment's depth; the bar has none.
            Assert.Equal(segment.Depth, points.Max(p => p.Depth));
            Assert.Empty(ConcaveContourSegment.FindAll(bar));
        }
    
        [Fact]
        public void ObjectRenderer_DrawsContoursOrFilledObjectsInTheirClassColour()
        {
            // Object 1 is a 3×3 block at x and y from 1 to 3, and object 2 is the single pixel
            // (5,2) with class colour red.
            var layer = Images.Layer("......",
                                     ".111..",
                                     ".111.2",
                                     ".111..");
            layer.Objects.GetObjectById(2).Class = new SharpAccessory.Imaging.Classification.Class("c", Color.Red);
            var renderer = new ObjectRenderer { DefaultColor = Color.Lime };

            using (var bitmap = new Bitmap(6, 4))
            {
                using (var g = Graphics.FromImage(bitmap))
                    renderer.RenderLayer(layer, g);
                Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(1, 1).ToArgb());
                // Contour mode draws unclassified objects in DefaultColor and leaves the interior
                // pixel (2,2) transparent.
                Assert.Equal(0, bitmap.GetPixel(2, 2).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(5, 2).ToArgb());
            }
            using (var bitmap = new Bitmap(6, 4))
            {
                renderer.RenderFilled = true;
                using (var g = Graphics.FromImage(bitmap))
                    renderer.RenderObject(layer.Objects.GetObjectById(1), g, Color.Blue);
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(2, 2).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(1, 1).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(5, 2).ToArgb());
            }
        }
    }
}
