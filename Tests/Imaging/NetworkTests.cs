/*
 * Each test builds a small layer from character rows or drawn discs, runs one distance,
 * tesselation or network operation on it, and checks results that can be worked out from the
 * drawing. These results are distance values, neighbour and touching counts, a detected tissue
 * region, the split of two overlapping discs, a trimmed spur, and the offset of a disc in its
 * tesselation cell.
 */
using System.Linq;
using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Classification.Features.Localization;
using SharpAccessory.Imaging.Classification.Features.Size;
using SharpAccessory.Imaging.DigitalPathology;
using SharpAccessory.Imaging.Filters;
using SharpAccessory.Imaging.Networking;
using SharpAccessory.Imaging.Segmentation;
using Xunit;
using Color = System.Drawing.Color;

namespace SharpAccessory.Tests.Imaging
{
    /// <summary>
    /// Distance transforms, Voronoi tesselation and object networks, and the jobs that rest on them.
    /// </summary>
    public class NetworkTests
    {
        [Fact]
        public void DistanceFeatures_InscribedRadiusAndDistanceToTheTesselationBorder()
        {
            // The grid is 16 columns by 11 rows. Object 1 fills x 3–5 and object 2 fills x 10–12,
            // both in rows 4–6.
            var rows = Enumerable.Repeat("................", 4).Concat(Enumerable.Repeat("...111....222...", 3))
                                 .Concat(Enumerable.Repeat("................", 4)).ToArray();
            var layer = Images.Layer(rows);

            MaximumDistanceToBorder.ProcessLayer(layer);
            MinimumDistanceToTesselationBorder.ProcessLayer(layer);

            var one = layer.Objects.GetObjectById(1).Features;
            // The centre pixel (4,5) lies 2 from the ground.
            Assert.Equal(2, one["MaximumDistanceToBorder"].Value);
            // the cells meet between x = 7 and x = 8, three pixels right of the object
            Assert.Equal(3, one["MinimumDistanceToTesselationBorder"].Value);
            var distances = new DistanceTransformation().Execute(layer);
            // Row 5 from x = 2 gives ground 0, edge 1, centre 2, edge 1, ground 0, so edge pixels
            // count as 1.
            Assert.Equal(new[] { 0, 1.0, 2, 1, 0 }, Enumerable.Range(2, 5).Select(x => distances[x, 5]));
        }

        [Fact]
        public void NeighbourFeatures_CountAndRatioOfNeighbouringAndTouchingObjectsOfAClass()
        {
            // In both rows objects 1 and 2 touch, a two-column gap follows, and then objects 3 and
            // 4 touch. Objects 2 and 3 are red.
            var layer = Images.Layer("1122..3344",
                                     "1122..3344");
            var red = new Class("red", Color.Red);
            layer.Objects.GetObjectById(2).Class = red;
            layer.Objects.GetObjectById(3).Class = red;

            NumberOfNeighbouring.ProcessLayer(red, layer);
            RatioOfNeighbouring.ProcessLayer(red, layer);
            NumberOfTouching.ProcessLayer(red, layer);
            RatioOfTouching.ProcessLayer(red, layer);

            // 2 touches 1 only, but its tesselation cell also touches the cell of 3
            var two = layer.Objects.GetObjectById(2).Features;
            var four = layer.Objects.GetObjectById(4).Features;
            // Object 2's tesselation neighbours are 1 and 3, one of them red, giving 1 and 0.5. It
            // touches only object 1, which is not red, giving 0 and 0.
            Assert.Equal((1.0, 0.5, 0.0, 0.0), (two["NumberOfNeighbouring(red)"].Value, two["RatioOfNeighbouring(red)"].Value,
                                                two["NumberOfTouching(red)"].Value, two["RatioOfTouching(red)"].Value));
            // Object 4's only neighbour, and the only object it touches, is red object 3.
            Assert.Equal((1.0, 1.0, 1.0, 1.0), (four["NumberOfNeighbouring(red)"].Value, four["RatioOfNeighbouring(red)"].Value,
                                                four["NumberOfTouching(red)"].Value, four["RatioOfTouching(red)"].Value));
            var network = new ObjectNetwork(layer);
            Assert.Same(layer, network.Layer);
            Assert.Equal(new uint[] { 1, 3 }, network.Neighbourhood[layer.Objects.GetObjectById(2)].Neighbours.ToArray().Select(o => o.Id));
            // When the layer is also given as the second argument, the network keeps for object 2
            // only object 1, the object it touches.
            Assert.Equal(new uint[] { 1 }, new ObjectNetwork(layer, layer).Neighbourhood[layer.Objects.GetObjectById(2)].Neighbours.ToArray().Select(o => o.Id));

            // an object without neighbours has none of the class around it
            var lone = Images.Layer("1..");
            // With no neighbours at all, both ratios come out 0.
            RatioOfNeighbouring.ProcessLayer(red, lone);
            RatioOfTouching.ProcessLayer(red, lone);
            Assert.Equal((0.0, 0.0), (lone.Objects[0].Features["RatioOfNeighbouring(red)"].Value, lone.Objects[0].Features["RatioOfTouching(red)"].Value));
        }

        [Fact]
        public void TissueDetector_FindsTheTexturedRegionAndLeavesTheFlatBackground()
        {
            // A checkerboard of 100 and 160 fills x 10–39 and y 8–31, with a flat 200 everywhere
            // else.
            var p = Images.Processor(60, 40, (x, y) => x >= 10 && x < 40 && y >= 8 && y < 32 ? ((x + y) % 2 == 0 ? 100 : 160) : 200);

            var layer = new TissueDetector().Execute(p, 3, 20);

            var tissue = Assert.Single(layer.Objects);
            // The centre of the textured area belongs to the tissue, while a corner and the flat
            // right part stay background.
            Assert.Equal(tissue.Id, layer.Map[25, 20]);
            Assert.Equal(0u, layer.Map[2, 2]);
            Assert.Equal(0u, layer.Map[50, 20]);
            var box = tissue.Contour.FindBoundingBox();
            // The textured area's edges at 10 and 40 (Rectangle.Right is exclusive) are allowed a
            // few pixels either way.
            Assert.InRange(box.Left, 8, 14);
            Assert.InRange(box.Right, 36, 42);
        }

        [Fact]
        public void ConcaveObjectSeparation_WithARelativeDepthCutsTwoOverlappingDiscs()
        {
            var layer = Images.TwoOverlappingDiscs();

            // A relative depth of 0.2 cuts the joined discs apart, while 0.9 leaves one object.
            var separated = new ConcaveObjectSeparation().Execute(layer, 0.2, 0, true);

            Assert.Equal(2, separated.Objects.Count);
            // The two disc centres end up in different objects.
            Assert.NotEqual(separated.Map[12, 12], separated.Map[27, 12]);
            Assert.Single(new ConcaveObjectSeparation().Execute(layer, 0.9, 0, true).Objects);
        }

        [Fact]
        public void ContourOptimizer_RemovesAOnePixelSpur()
        {
            // A body 4 pixels wide spans rows 1–4, with a spur along row 2 reaching out to x = 8,
            // 20 pixels in all.
            var layer = Images.Layer("..........",
                                     ".1111.....",
                                     ".11111111.",
                                     ".1111.....",
                                     ".1111.....");

            var optimized = new ContourOptimizer().RemoveNonCompactPixels(layer, 2);

            // the spur's tip and the body's exposed corners go; the inner pixels (distance 2) keep the rest
            var body = Assert.Single(optimized.Objects);
            // The 20 pixels shrink to 14.
            Assert.Equal(14, Images.Count(optimized.Map, body.Id));
            Assert.Equal(new uint[] { 0, 0, 0 }, new[] { optimized.Map[6, 2], optimized.Map[8, 2], optimized.Map[1, 1] });
            Assert.Equal(5, Images.Count(new FastDistanceTransformation().Execute(layer.Map), 2));
        }

        [Fact]
        public void Eccentricity_OfAnObjectInItsTesselationCell()
        {
            var map = new Map(50, 20);
            for (int y = 0; y < 20; y++)
                for (int x = 0; x < 50; x++)
                    map[x, y] = Images.InDisc(x, y, 10, 10, 3) ? 1u : Images.InDisc(x, y, 30, 10, 3) ? 2u : 0u;
            var layer = Images.Layer(map);
            // The tesselation map is traced into a layer so each cell becomes an object with a
            // contour. The checks below show that cells keep their objects' ids.
            var cells = Images.Layer(new VoronoiTesselation().GetTesselationMap(layer));

            var eccentricity = Eccentricity.Find(layer.Objects.GetObjectById(2), cells.Objects.GetObjectById(2));

            // The cells split midway between the centres at 10 and 30, so (10,0) lies in cell 1
            // and (21,19) in cell 2.
            Assert.Equal(1u, cells.Map[10, 0]);
            Assert.Equal(2u, cells.Map[21, 19]);
            Assert.InRange(eccentricity.Angle, -0.2, 0.2);
            Assert.InRange(eccentricity.Diameter, 5.5, 6.5);
            // Disc 2 spans x 27–33 in a cell reaching from x 21 to 49. It therefore lies about 27
            // − 21 = 6 pixels from one side of the cell and about 49 − 33 = 16 from the other.
            Assert.InRange(eccentricity.SmallGap, 5, 7);
            Assert.InRange(eccentricity.LargeGap, 15, 17);
            Assert.True(eccentricity.Significance > 0);
        }
    }
}
