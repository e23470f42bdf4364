/*
 * Computes object features on tiny hand-made layers and checks them against values worked out by
 * hand. The features cover intensity statistics over an object and over its contour, gradient
 * contrast and fit along the contour, and size and neighbourhood counts. Each ProcessLayer call
 * stores its result in the object's feature collection under the feature's name. The intensity and
 * contour-gradient values are also checked through GetValue on a BitmapProcessor.
 */
using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Classification.Features.Color;
using SharpAccessory.Imaging.Classification.Features.Gradient;
using SharpAccessory.Imaging.Classification.Features.Localization;
using SharpAccessory.Imaging.Classification.Features.Size;
using SharpAccessory.Imaging.Processors;
using Xunit;
using Color = System.Drawing.Color;

namespace SharpAccessory.Tests.Imaging
{
    public class FeatureTests
    {
        // object 1 is a 3x3 square at (1,1): its border pixels are 50 and its centre 200, the ground is 0
        private static readonly string[] Square =
        {
            ".....",
            ".111.",
            ".111.",
            ".111.",
            ".....",
        };

        private static int SquareIntensity(int x, int y)
        {
            return x == 2 && y == 2 ? 200 : x >= 1 && x <= 3 && y >= 1 && y <= 3 ? 50 : 0;
        }

        [Fact]
        public void IntensityFeatures_OfTheObjectAndOfItsContour_FromBitmapAndGrayImage()
        {
            var layer = Images.Layer(Square);
            var bitmap = Images.Gray(5, 5, SquareIntensity);
            var gray = new GrayscaleProcessor(bitmap, RgbToGrayscaleConversion.Mean);

            MeanIntensity.ProcessLayer(layer, gray);
            StdDevIntensity.ProcessLayer(layer, gray);
            MeanIntensityOnContour.ProcessLayer(layer, gray);
            StdDevIntensityOnContour.ProcessLayer(layer, gray);

            var features = layer.Objects[0].Features;
            // The eight border pixels at 50 and the centre at 200 sum to 600 over 9 pixels.
            Assert.Equal(600.0 / 9, features["MeanIntensity"].Value, 6);
            // The squared deviations from 66.67 sum to 20000 (8 × 16.67² + 133.33²). Divided by n
            // − 1 = 8 this gives 2500, whose root is 50.
            Assert.Equal(50.0, features["StdDevIntensity"].Value, 6);
            // The contour covers only border pixels, all at 50, so its mean is 50 and its
            // deviation 0.
            Assert.Equal(50.0, features["MeanIntensityOnContour"].Value, 6);
            Assert.Equal(0.0, features["StdDevIntensityOnContour"].Value, 6);
            // A BitmapProcessor over the same bitmap gives the same values through GetValue, for
            // the object and for its contour.
            using (var p = new BitmapProcessor(bitmap))
            {
                var obj = layer.Objects[0];
                Assert.Equal(600.0 / 9, MeanIntensity.GetValue(obj, p), 6);
                Assert.Equal(50.0, StdDevIntensity.GetValue(obj, p), 6);
                Assert.Equal(50.0, MeanIntensityOnContour.GetValue(obj.Contour, p), 6);
                Assert.Equal(0.0, StdDevIntensityOnContour.GetValue(obj.Contour, p), 6);
            }
        }

        [Fact]
        public void GradientFeatures_ContrastOfTheContourAndHowWellItFollowsTheGradient()
        {
            var layer = Images.Layer(Square);
            var bitmap = Images.Gray(5, 5, SquareIntensity);
            // The gradient image is 102 on the square's border and 0 elsewhere, except for a
            // stronger 255 at (0,2) just outside the contour.
            var gradient = Images.Processor(5, 5, (x, y) => x == 0 && y == 2 ? 255 : SquareIntensity(x, y) == 50 ? 102 : 0);

            ContourGradient.ProcessLayer(layer, new GrayscaleProcessor(bitmap, RgbToGrayscaleConversion.Mean));
            ContourValue.ProcessLayer(layer, gradient);
            GradientFit.ProcessLayer(layer, gradient);

            var features = layer.Objects[0].Features;
            Assert.Equal(50.0, features["ContourGradient"].Value, 6);
            using (var p = new BitmapProcessor(bitmap))
                Assert.Equal(50.0, ContourGradient.GetValue(layer.Objects[0].Contour, p), 6);
            // the contour points (1,1) (twice: the contour is closed), (1,2) and (1,3) are beaten by (0,2)
            Assert.Equal(5.0 / 9, features["GradientFit"].Value, 6);
            // 102 is 0.4 of 255, and the expected value is that 0.4 multiplied by the fit of 5/9.
            Assert.Equal(0.4 * 5 / 9, features["ContourValue"].Value, 6);
        }

        [Fact]
        public void SizeAndLocalizationFeatures_PixelsBorderPixelsAndBordersToAClass()
        {
            // Object 1 is the left 2x2 block, object 2 the right 2x2 block, and object 3 a 1x2
            // strip below object 2. Objects 2 and 3 are red.
            var layer = Images.Layer("1122",
                                     "1122",
                                     "..33");
            var red = new Class("red", Color.Red);
            layer.Objects.GetObjectById(2).Class = red;
            layer.Objects.GetObjectById(3).Class = red;

            ObjectPixels.ProcessLayer(layer);
            PixelsAtLayerBorder.ProcessLayer(layer);
            BorderTo.ProcessLayer(red, layer);
            RelativeBorderTo.ProcessLayer(red, layer);

            var one = layer.Objects.GetObjectById(1).Features;
            var three = layer.Objects.GetObjectById(3).Features;
            Assert.Equal(4, one["ObjectPixels"].Value);
            Assert.Equal(4, one["PixelsAtLayerBorder"].Value);
            // Pixels (1,0) and (1,1) of object 1 lie against red object 2.
            Assert.Equal(2, one["BorderTo(red)"].Value);
            // The ratio is 2 of 5 contour entries: the 2x2 contour has four pixels plus its
            // repeated first point, as in the closed contour of the gradient test.
            Assert.Equal(2.0 / 5, one["RelativeBorderTo(red)"].Value, 6);
            // Object 2 is red itself but still counts its border with red object 3.
            Assert.Equal(2, layer.Objects.GetObjectById(2).Features["BorderTo(red)"].Value);
            Assert.Equal(3, three["BorderTo(red)"].Value);
        }
    }
}
