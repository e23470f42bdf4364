/*
 * Checks two automation helpers. An image processing chain written with SaveToBuffer and read back
 * with FromBuffer must return its steps in order, with their names, sources and key/value
 * arguments, and a two-byte buffer must be refused with a corrupt-file message. The partitioner is
 * drained into an array through MoveNext and Current, both before and after Change sets an
 * overlap. The test also checks the English and German messages given when the overlap is as large
 * as the tile.
 */
using System;
using System.Drawing;
using System.Linq;
using SharpAccessory.Collections;
using SharpAccessory.Imaging.Automation;
using Xunit;

namespace SharpAccessory.Tests.Imaging
{
    public class AutomationTests
    {
        [Fact]
        public void ImageProcessingChain_SaveToBufferAndFromBuffer_KeepsStepsSourcesAndArguments()
        {
            var chain = ImageProcessingChain.Empty;
            // The ampersand in the Mode value checks that a special character comes back unchanged
            // after the round trip.
            chain.ProcessingSteps.Add(new ImageProcessingStep("Segment", "segment.cs",
                new[] { new KeyValuePair { Key = "Threshold", Value = "100" }, new KeyValuePair { Key = "Mode", Value = "a & b" } }));
            chain.ProcessingSteps.Add(new ImageProcessingStep("Filter", "filter.cs"));

            var read = ImageProcessingChain.FromBuffer(chain.SaveToBuffer());

            Assert.True(read.IsWellKnownVersion);
            Assert.Equal(new[] { "Segment", "Filter" }, read.ProcessingSteps.ToArray().Select(s => s.Name));
            Assert.Equal(new[] { "segment.cs", "filter.cs" }, read.ProcessingSteps.ToArray().Select(s => s.Source));
            Assert.Equal(new[] { "Threshold=100", "Mode=a & b" }, read.ProcessingSteps[0].Arguments.ToArray().Select(a => a.Key + "=" + a.Value));
            Assert.Equal(0, read.ProcessingSteps[1].Arguments.Count);
            Assert.Equal("The image processing chain file is corrupt.",
                         Assert.Throws<Exception>(() => ImageProcessingChain.FromBuffer(new byte[] { 1, 2 })).Message);
        }

        [Fact]
        public void ImagePartitioner_TilesTheImageWithAndWithoutOverlapAndRefusesABadOverlap()
        {
            // A 10x6 image in 4x4 tiles without overlap gives tiles row by row, starting at x 0,
            // 4, 8 and y 0, 4. The last column is cut to 10 − 8 = 2 and the last row to 6 − 4 = 2.
            var partitioner = new ImagePartitioner(new Size(10, 6), new Size(4, 4), Size.Empty);
            Func<Rectangle[]> tiles = () =>
            {
                var list = new System.Collections.Generic.List<Rectangle>();
                while (partitioner.MoveNext())
                    list.Add(partitioner.Current);
                return list.ToArray();
            };

            Assert.Equal(new[] { new Rectangle(0, 0, 4, 4), new Rectangle(4, 0, 4, 4), new Rectangle(8, 0, 2, 4),
                                 new Rectangle(0, 4, 4, 2), new Rectangle(4, 4, 4, 2), new Rectangle(8, 4, 2, 2) }, tiles());
            // With an overlap of 1 the step is 4 − 1 = 3, so x starts at 0, 3 and 6, where 6 + 4
            // reaches 10 exactly. Rows start at y 0 and 3, which leaves a last row of height 6 − 3
            // = 3.
            partitioner.Change(new Size(10, 6), new Size(4, 4), new Size(1, 1));
            Assert.Equal(new[] { new Rectangle(0, 0, 4, 4), new Rectangle(3, 0, 4, 4), new Rectangle(6, 0, 4, 4),
                                 new Rectangle(0, 3, 4, 3), new Rectangle(3, 3, 4, 3), new Rectangle(6, 3, 4, 3) }, tiles());
            // A second drain with no Change in between yields six tiles again, so a pass that has
            // run out starts over from the first tile.
            Assert.Equal(6, tiles().Length);
            Assert.Equal("The overlap must be smaller than the tile size.",
                         Assert.Throws<ArgumentException>(() => partitioner.Change(new Size(10, 6), new Size(4, 4), new Size(4, 1))).Message);
            // The finally block sets the language back so that later tests see English messages.
            Accessory.Language = SharpAccessory.Globalization.Language.German;
            try
            {
                Assert.Equal("Die Überlappung muss kleiner als die Kachelgröße sein.",
                             Assert.Throws<ArgumentException>(() => partitioner.Change(new Size(10, 6), new Size(4, 4), new Size(1, 4))).Message);
            }
            finally
            {
                Accessory.Language = SharpAccessory.Globalization.Language.English;
            }
        }
    }
}
