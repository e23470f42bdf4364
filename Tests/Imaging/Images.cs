/*
 * Gives the tests small images and layers built from code. It can make a grey bitmap or
 * GrayscaleProcessor from an intensity function of (x, y), a Map from rows of characters, and an
 * ObjectLayer traced from a map with one ImageObject per non-zero id. Count and InDisc let tests
 * work out expected pixel counts and shapes the same way the images are drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using SharpAccessory.Imaging.Processors;
using SharpAccessory.Imaging.Segmentation;

namespace SharpAccessory.Tests.Imaging
{
    /// <summary>
    /// Builds the images, maps and layers that the tests work on.
    /// </summary>
    internal static class Images
    {
        public static Bitmap Gray(int width, int height, Func<int, int, int> intensity)
        {
            // Color.FromArgb with three values gives opaque pixels and throws for intensities
            // outside 0..255.
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int v = intensity(x, y);
                    bitmap.SetPixel(x, y, Color.FromArgb(v, v, v));
                }
            return bitmap;
        }

        public static GrayscaleProcessor Processor(int width, int height, Func<int, int, int> intensity)
        {
            // Red, green and blue are equal, so the Mean conversion returns each intensity
            // unchanged.
            return new GrayscaleProcessor(Gray(width, height, intensity), RgbToGrayscaleConversion.Mean);
        }

        /// <summary>A map from rows of characters: '.' is 0, '1'..'9' and 'a'.. are ids.</summary>
        public static Map Map(params string[] rows)
        {
            // The width comes from the first row and the height from the number of rows.
            var map = new Map(rows[0].Length, rows.Length);
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    map[x, y] = rows[y][x] == '.' ? 0u : (uint) "0123456789abcdefghijklmnopqrstuvwxyz".IndexOf(rows[y][x]);
            return map;
        }

        /// <summary>A traced layer whose objects keep the ids of <see cref="Map"/>.</summary>
        public static ObjectLayer Layer(params string[] rows)
        {
            return Layer(Map(rows));
        }

        public static ObjectLayer Layer(IMap map)
        {
            // Ids are collected over every pixel, deduplicated and sorted, and each becomes one
            // ImageObject. ContourTracing then traces their contours on the map.
            var ids = Enumerable.Range(0, map.Width).SelectMany(x => Enumerable.Range(0, map.Height).Select(y => map[x, y]))
                                .Where(id => id != 0).Distinct().OrderBy(id => id);
            return new ContourTracing().Execute(new ObjectLayer(map, ids.Select(id => new ImageObject(id)).ToArray()));
        }

        public static int Count(IMap map, uint id)
        {
            int count = 0;
            for (int y = 0; y < map.Height; y++)
                for (int x = 0; x < map.Width; x++)
                    if (map[x, y] == id)
                        count++;
            return count;
        }

        /// <summary>One object of two discs, centred at (12, 12) and (27, 12), radius 9.</summary>
        public static ObjectLayer TwoOverlappingDiscs()
        {
            // The centres are 15 apart with radius 9, so the discs overlap. Both get id 1 and form
            // a single object.
            var map = new Map(40, 24);
            for (int y = 0; y < 24; y++)
                for (int x = 0; x < 40; x++)
                    if (InDisc(x, y, 12, 12, 9) || InDisc(x, y, 27, 12, 9))
                        map[x, y] = 1;
            return Layer(map);
        }

        public static bool InDisc(int x, int y, double cx, double cy, double r)
        {
            // Squared distances are compared, so no square root is needed, and pixels exactly on
            // the rim count as inside.
            return (x - cx) * (x - cx) + (y - cy) * (y - cy) <= r * r;
        }
    }
}
