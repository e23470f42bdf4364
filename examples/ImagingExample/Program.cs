/*
 * Loads the image named by the first argument, converts it to weighted grayscale, segments it with
 * ThresholdSegmentation, then computes pixel counts and mean intensities per object and prints
 * them with each bounding box.
 */
using System;
using System.Drawing;
using SharpAccessory.Imaging.Classification.Features.Color;
using SharpAccessory.Imaging.Classification.Features.Size;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Imaging.Segmentation;

/// <summary>
/// Segments an image file at its optimal threshold and prints one line per object.
/// </summary>
internal static class Program
{
    private static void Main(string[] args)
    {
        using (var bitmap = new Bitmap(args[0]))
        {
            var gray = new GrayscaleProcessor(bitmap, RgbToGrayscaleConversion.Weighted);
            ObjectLayer layer = new ThresholdSegmentation().Execute(gray);
            // Both features must be computed before the loop, which reads them from each object's
            // Features by name.
            ObjectPixels.ProcessLayer(layer);
            MeanIntensity.ProcessLayer(layer, gray);
            foreach (ImageObject obj in layer.Objects)
            {
                Console.WriteLine("object {0}: {1} pixels in {2}, mean intensity {3:0.0}", obj.Id,
                    obj.Features["ObjectPixels"].Value, obj.Contour.FindBoundingBox(), obj.Features["MeanIntensity"].Value);
            }
        }
    }
}
