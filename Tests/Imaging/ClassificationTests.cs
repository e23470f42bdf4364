/*
 * Tests the classification types on one set of six learning samples: three of class small and
 * three of class large. Each sample has a size feature that separates the classes and a noise
 * feature that does not. A hierarchical classifier is built from the samples and run both on a
 * feature collection and on a traced layer. Rule files and learning sample files are round-tripped
 * through byte buffers. The threshold finder and the true signal detector run on small synthetic
 * grey images built by Images.
 */
using System;
using System.Linq;
using System.Text;
using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Classification.Features.Size;
using Xunit;
using Color = System.Drawing.Color;

namespace SharpAccessory.Tests.Imaging
{
    public class ClassificationTests
    {
        private static readonly Class Small = new Class("small", Color.Blue);
        private static readonly Class Large = new Class("large", Color.Red);

        private static LearningSample Sample(uint id, Class cls, double size, double noise)
        {
            return new LearningSample(id, cls, new[] { new Feature("ObjectPixels", size), new Feature("Noise", noise) });
        }

        private static LearningSample[] Samples()
        {
            // Sizes 1–3 and 10–12 split the two classes cleanly, while the noise values 5, 1, 9
            // and 2, 8, 4 overlap.
            return new[]
            {
                Sample(1, Small, 1, 5), Sample(2, Small, 2, 1), Sample(3, Small, 3, 9),
                Sample(4, Large, 10, 2), Sample(5, Large, 11, 8), Sample(6, Large, 12, 4),
            };
        }

        [Fact]
        public void HierarchicalClassifier_ConstructedFromSamples_ClassifiesFeaturesAndLayers()
        {
            var classifier = HierarchicalClassifier.Construct(Samples());
            var features = new FeatureCollection();
            features.Add(new Feature("ObjectPixels", 2.5));
            features.Add(new Feature("Noise", 10));
            // Object 1 has 1 pixel and object 2 is a 3x3 block of 9 pixels. ObjectPixels gives
            // both the size feature, and each also gets a Noise of 0 like the samples' second
            // feature.
            var layer = Images.Layer("1..222",
                                     "...222",
                                     "...222");
            ObjectPixels.ProcessLayer(layer);
            layer.Objects.GetObjectById(1).Features.Add(new Feature("Noise", 0));
            layer.Objects.GetObjectById(2).Features.Add(new Feature("Noise", 0));

            // Only the size feature separates the samples, and the constructed rules test nothing
            // else.
            Assert.All(classifier.Rules, r => Assert.Equal("ObjectPixels", r.Feature));
            // A size of 2.5 lies among the small samples. A noise of 10, beyond every sample's
            // noise, does not change the result.
            Assert.Same(Small, classifier.Execute(features).Class);
            classifier.Execute(layer);

            // Object 1 with size 1 is classed small, and object 2 with size 9 is classed large.
            Assert.Same(Small, layer.Objects.GetObjectById(1).Class);
            Assert.Same(Large, layer.Objects.GetObjectById(2).Class);
            // A classifier built without rules returns an empty result instead of a class.
            Assert.True(new HierarchicalClassifier(new Rule[0]).Execute(features).IsEmpty);
            // The Rules collection refuses to be sorted.
            Assert.Throws<InvalidOperationException>(() => classifier.Rules.Sort((a, b) => 0));
        }

        [Fact]
        public void RuleFile_SaveToBufferAndFromBuffer_KeepsRulesAndClasses()
        {
            var file = RuleFile.Empty;
            file.Rules.AddRange(HierarchicalClassifier.Construct(Samples()).Rules.ToArray());
            // A hand-made rule on Noise is appended so that the last rule read back can be
            // compared field by field.
            file.Rules.Add(new Rule(Large, Operator.GreaterThan, "Noise", 0.25, 0.5));

            var read = RuleFile.FromBuffer(file.SaveToBuffer());

            Assert.True(read.IsWellKnownVersion);
            Assert.Equal(file.Rules.Count, read.Rules.Count);
            var last = read.Rules[read.Rules.Count - 1];
            Assert.Equal(("large", Operator.GreaterThan, "Noise", 0.25, 0.5), (last.Class.Name, last.Operator, last.Feature, last.Threshold, last.Certitude));
            Assert.Equal(Color.Red.ToArgb(), last.Class.Color.ToArgb());
            // Reading creates one Class instance per class name, shared by every rule of that
            // class.
            Assert.Same(last.Class, read.Rules.ToArray().First(r => r.Class.Name == "large").Class);
            var classifier = new HierarchicalClassifier(read.Rules.ToArray());
            // Index 4 is sample 5, with size 11 and noise 8, and the rules read back classify it
            // as large.
            Assert.Equal("large", classifier.Execute(Samples()[4].Features).Class.Name);
            // A well-formed but empty Rules element still counts as a corrupt rule file.
            Assert.Equal("The rule file is corrupt.",
                         Assert.Throws<Exception>(() => RuleFile.FromBuffer(Encoding.UTF8.GetBytes("<Rules/>"))).Message);
        }

        [Fact]
        public void LearningSampleFile_SaveToBufferAndFromBuffer_KeepsSamples()
        {
            var file = LearningSampleFile.Empty;
            file.Samples.AddRange(Samples());

            var read = LearningSampleFile.FromBuffer(file.SaveToBuffer());

            Assert.Equal(6, read.Samples.Count);
            Assert.Equal(new uint[] { 1, 2, 3, 4, 5, 6 }, read.Samples.ToArray().Select(s => s.Id));
            // Each class is listed once although three samples carry it. Small comes before large,
            // following the sample order rather than the names.
            Assert.Equal(new[] { "small", "large" }, read.Samples.FindContainedClasses().Select(c => c.Name));
            Assert.Equal(new[] { "ObjectPixels", "Noise" }, read.Samples.FindContainedFeatures());
            // Index 4 is sample 5, whose noise is 8.
            Assert.Equal(8, read.Samples[4].Features["Noise"].Value);
            // Samples 1 and 3, both small, share one Class instance after reading.
            Assert.Same(read.Samples[0].Class, read.Samples[2].Class);
            Assert.Equal("The learning sample file is corrupt.",
                         Assert.Throws<Exception>(() => LearningSampleFile.FromBuffer(Encoding.UTF8.GetBytes("no xml"))).Message);
        }

        [Fact]
        public void ThresholdFinder_FindsTheThresholdBetweenTwoModes()
        {
            var finder = new ThresholdFinder();
            // Columns 0–2 hold 40 + y (40..49) and the other seven columns hold 180 + y
            // (180..189), so the image has two modes.
            var p = Images.Processor(10, 10, (x, y) => x < 3 ? 40 + y : 180 + y);

            int[] histogram = finder.GetHistogram(p);
            int threshold = finder.FindOptimalThreshold(p);

            // Value 45 appears only in row 5 of the three left columns, and 189 only in row 9 of
            // the seven right columns.
            Assert.Equal(3, histogram[45]);
            Assert.Equal(7, histogram[189]);
            // The threshold must fall between the two modes, above 49 and below 180.
            Assert.InRange(threshold, 49, 179);
            Assert.Equal(threshold, finder.FindOptimalThreshold(histogram));
            // A histogram with no pixels at all gives −1.
            Assert.Equal(-1, finder.FindOptimalThreshold(new int[256]));
        }

        [Fact]
        public void TrueSignalDetector_FindsTheThresholdThatSeparatesSignalsFromBackground()
        {
            // Object 1 is a 2x2 block and object 2 a single pixel. The background is drawn at 50,
            // object 1 at 150 and object 2 at 120.
            var layer = Images.Layer("......",
                                     ".11.2.",
                                     ".11...");
            var p = Images.Processor(6, 3, (x, y) => layer.Map[x, y] == 0 ? 50 : layer.Map[x, y] == 1 ? 150 : 120);

            var info = new TrueSignalDetector().Execute(layer, p);
            var byMean = new TrueSignalDetector().Execute(layer, p, TrueSignalDetector.Mode.Mean);

            Assert.Equal(50, info.OptimalThreshold);
            // There is one entry for each grey value from 0 to 255.
            Assert.Equal(256, info.AllThresholds.Count);
            // At 130, object 1's value of 150 lies above the threshold and object 2's 120 lies
            // below. This gives a ratio of 0.5 with precision and recall both at 1.
            var middle = info.AllThresholds[130];
            Assert.Equal((0.5, 1.0, 1.0), (middle.Ratio, middle.Precision, middle.Recall));
            // At 40 the background value of 50 also lies above the threshold, and precision falls
            // below 1.
            Assert.True(info.AllThresholds[40].Precision < 1);
            Assert.Equal(50, byMean.OptimalThreshold);
        }
    }
}
