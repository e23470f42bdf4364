/*
 * Checks the grey conversions, the pixel inverter and the Sobel edge detector on bitmaps of one or
 * two pixels or on small images from Images, so every expected value can be worked out by hand.
 */
using System.Drawing;
using System.Linq;
using SharpAccessory.Imaging.Filters;
using SharpAccessory.Imaging.Processors;
using Xunit;

namespace SharpAccessory.Tests.Imaging
{
    public class FilterTests
    {
        [Fact]
        public void GrayscaleProcessor_ConvertsEachPixelByTheChosenChannelsAndReadsZeroOutside()
        {
            var bitmap = new Bitmap(2, 1);
            bitmap.SetPixel(0, 0, Color.FromArgb(100, 30, 60, 90));
            bitmap.SetPixel(1, 0, Color.FromArgb(255, 255, 255, 255));
            // The first pixel has alpha 100 and RGB 30, 60, 90. Mean gives (30 + 60 + 90) / 3 = 60
            // without alpha, and each Just conversion takes one channel. The opaque white pixel
            // gives 255 for every conversion.
            var expected = new[]
            {
                (RgbToGrayscaleConversion.Mean, 60u), (RgbToGrayscaleConversion.Weighted, 54u),
                (RgbToGrayscaleConversion.JustAlphas, 100u), (RgbToGrayscaleConversion.JustReds, 30u),
                (RgbToGrayscaleConversion.JustGreens, 60u), (RgbToGrayscaleConversion.JustBlues, 90u),
            };

            foreach (var (conversion, value) in expected)
            {
                var p = new GrayscaleProcessor(bitmap, conversion);
                Assert.Equal(new[] { value, 255u }, p.GetPixels());
            }
            var gray = new GrayscaleProcessor(bitmap, RgbToGrayscaleConversion.Mean);
            // Reads outside the image, through the indexer or GetPixel, give 0.
            Assert.Equal(0u, gray[-1, 0]);
            Assert.Equal(0u, gray.GetPixel(2, 0));
            // None selects no conversion and is refused.
            Assert.Throws<ArgumentRangeException>(() => new GrayscaleProcessor(bitmap, RgbToGrayscaleConversion.None));
        }

        [Fact]
        public void PixelInverter_InvertsTheColoursOfABitmapButNotItsAlphaAndTheIntensitiesOfAGrayImage()
        {
            var bitmap = new Bitmap(1, 1);
            bitmap.SetPixel(0, 0, Color.FromArgb(200, 10, 20, 30));
            var gray = Images.Processor(2, 1, (x, y) => x * 100);

            using (var p = new BitmapProcessor(bitmap))
                new PixelInverter().Execute(p);
            new PixelInverter().Execute(gray);

            // Each colour channel becomes 255 − value (10 becomes 245), while alpha 200 is kept.
            Assert.Equal(Color.FromArgb(200, 245, 235, 225), bitmap.GetPixel(0, 0));
            // Grey values 0 and 100 become 255 and 155.
            Assert.Equal(new[] { 255u, 155u }, gray.GetPixels());
        }

        [Fact]
        public void SobelEdgeDetector_ReplacesTheImageByItsGradient()
        {
            var p = Images.Processor(10, 5, (x, y) => x < 5 ? 0 : x == 5 ? 10 : 20);

            new SobelEdgeDetector().Execute(p);

            // The horizontal Sobel at x = 4 sees 10 on the right and 0 on the left across three
            // rows weighted 1, 2, 1, giving 10 × 4 = 40. At x = 5 it gives 20 × 4 = 80, and at x =
            // 6 it gives (20 − 10) × 4 = 40. Flat areas give 0.
            Assert.Equal(new uint[] { 0, 0, 0, 0, 40, 80, 40, 0, 0, 0 }, Enumerable.Range(0, 10).Select(x => p[x, 2]));
            var steep = Images.Processor(10, 5, (x, y) => x < 5 ? 0 : 200);
            new SobelEdgeDetector().Execute(steep);
            // A step of 200 gives a gradient far above 255, and the result is held at 255.
            Assert.Equal(255u, steep[4, 0]);
        }
    }
}
