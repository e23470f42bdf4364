/*
 * Segments a grayscale image by flooding it one gray level at a time, from dark to bright, so that
 * each regional minimum grows into a numbered basin and pixels where basins meet get the label 0.
 * Execute wraps every pixel in a Pixel object and files it into one of 256 lists by gray value.
 * Flood then rewrites each Pixel's id in place. CreateLayer copies the ids into a Map and hands it
 * to ConnectedComponentCollector.
 */
using System.Collections.Generic;

namespace SharpAccessory.Imaging.Segmentation
{
    public sealed class WatershedSegmentation
    {
        #region Constants

        /// <summary>
        /// MASK marks pixels of the level being flooded that have no label yet, INIT marks pixels
        /// of higher levels not reached so far, and WSHED, zero, is the watershed line; basin
        /// labels count up from 1.
        /// </summary>
        private const int MASK = -2;
        private const int INIT = -1;
        private const int WSHED = 0;

        #endregion Constants

        #region Methods

        public ObjectLayer Execute(Processors.GrayscaleProcessor processor)
        {
            Accessory.EnsureNotNull("processor", processor);
            int h = processor.Height;
            int w = processor.Width;

            // Pixel is a class, so the grid and the level lists hold the same objects, and a label
            // set through one is seen through the other.
            Pixel[,] map = new Pixel[w, h];
            List<Pixel>[] sorted = new List<Pixel>[256];
            for (int i = 0; i < 256; i++)
                sorted[i] = new List<Pixel>();
            

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Pixel space = new Pixel(x, y, INIT);
                    map[x, y] = space;
                    // Gray values index the 256 buckets directly, so they must lie in 0..255;
                    // within a bucket, pixels keep row-major order.
                    sorted[processor[x, y]].Add(space);
                }
            }
            Flood(map, sorted);
            return CreateLayer(w, h, map);
        }

        private ObjectLayer CreateLayer(int width, int height, Pixel[,] map)
        {
            Map layerMap = new Map(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int id = map[x, y].id;
                    layerMap[x, y] = (uint)id;
                }
            ConnectedComponentCollector collector = new ConnectedComponentCollector();
            return collector.Execute(layerMap);
        }

        private void Flood(Pixel[,] map, List<Pixel>[] sorted)
        {
            // Offsets of the 8-neighbourhood: the four orthogonal neighbours first, then the four
            // diagonals.
            int[] ox = new int[] { +1, 0, -1, 0, +1, -1, -1, +1 };
            int[] oy = new int[] { 0, +1, 0, -1, +1, +1, -1, -1 };

            Queue<Pixel> fifo = new Queue<Pixel>();
            int height = map.GetLength(1);
            int width = map.GetLength(0);
            int dist = 0;
            int id = 0;
            for (int i = 0; i < 256; i++)
            {
                int count = sorted[i].Count;
                for (int j = 0; j < count; j++)
                {
                    Pixel p = sorted[i][j];
                    p.id = MASK;
                    for (int k = 0; k < 8; k++)
                    {
                        int x = p.x + ox[k];
                        int y = p.y + oy[k];
                        if (x >= 0 && y >= 0 && x < width && y < height)
                        {
                            // Only pixels of lower, already flooded levels have id >= 0 here,
                            // because this level's pixels are MASK and higher ones INIT, so the
                            // queue is seeded only with pixels touching an existing basin or
                            // watershed.
                            if (map[x, y].id >= 0)
                            {
                                p.distance = 1;
                                fifo.Enqueue(p);
                                break;
                            }
                        }
                    }
                }
                dist = 1;
                // The marker separates distance rings: each time it comes round, dist grows by
                // one, so pixels are labelled in order of distance from existing basins; dequeuing
                // it with an empty queue ends the level.
                fifo.Enqueue(Pixel.Fictitious);

                while (true)
                {
                    Pixel p = fifo.Dequeue();
                    if (p.IsFictitious)
                    {
                        if (fifo.Count > 0)
                        {
                            fifo.Enqueue(Pixel.Fictitious);
                            dist++;
                            p = fifo.Dequeue();
                        }
                        else
                        {
                            break;
                        }
                    }
                    for (int k = 0; k < 8; k++)
                    {
                        int x = p.x + ox[k];
                        int y = p.y + oy[k];
                        if (x >= 0 && y >= 0 && x < width && y < height)
                        {
                            Pixel n = map[x, y];
                            // A pixel takes the label of a closer, already labelled neighbour;
                            // touching two different basins, or only watershed, makes it a
                            // watershed pixel. For example, with grays 10, 50, 10 in a row, level
                            // 10 labels the ends 1 and 2; at level 50 the middle pixel takes 1
                            // from the left, then turns WSHED on meeting 2, giving ids 1, 0, 2.
                            if (n.distance < dist && n.id >= 0)
                            {
                                if (n.id > 0)
                                {
                                    if (p.id == MASK || p.id == WSHED)
                                    {
                                        p.id = n.id;
                                    }
                                    else if (p.id != n.id)
                                    {
                                        p.id = WSHED;
                                    }
                                }
                                else if (p.id == MASK)
                                {
                                    p.id = WSHED;
                                }
                            }
                            else if (n.id == MASK && n.distance == WSHED)
                            {
                                n.distance = dist + 1;
                                fifo.Enqueue(n);
                            }
                        }
                    }
                }
                // Pixels still MASK touch no basin, so each starts a new one with the next id and
                // spreads it by breadth-first search over 8-connected MASK pixels, reusing the
                // queue, which is empty once the loop above breaks.
                for (int k = 0; k < count; k++)
                {
                    Pixel p = sorted[i][k];
                    // With distance back at 0, later levels see these pixels as labelled through
                    // the n.distance < dist test.
                    p.distance = 0;
                    if (p.id == MASK)
                    {
                        p.id = ++id;
                        fifo.Enqueue(p);
                        while (fifo.Count > 0)
                        {
                            Pixel n = fifo.Dequeue();
                            for (int l = 0; l < 8; l++)
                            {
                                int x = n.x + ox[l];
                                int y = n.y + oy[l];
                                if (x >= 0 && y >= 0 && x < width && y < height)
                                {
                                    Pixel sp = map[x, y];
                                    if (sp.id == MASK)
                                    {
                                        sp.id = id;
                                        fifo.Enqueue(sp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion Methods

        #region Nested Types

        private class Pixel
        {
            public int distance;
            public int id;
            public int x;
            public int y;

            /// <summary>
            /// The marker is recognised by its coordinates, since each read of Fictitious creates a
            /// new instance.
            /// </summary>
            public bool IsFictitious
            {
                get { return x == -1 && y == -1; }
            }

            public Pixel(int x, int y, int id)
            {
                this.id = id;
                this.x = x;
                this.y = y;
                this.distance = 0;
            }

            public static Pixel Fictitious
            {
                get { return new Pixel(-1, -1, -1); }
            }
        }

        #endregion Nested Types
    }
}
