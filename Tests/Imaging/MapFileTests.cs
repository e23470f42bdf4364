/*
 * Exercises the map file format on disk and in memory streams. Each test instance gets its own
 * temporary folder, created in the constructor and deleted with its contents in Dispose. Write
 * builds a file holding a traced cell layer, a chessboard layer and a deleted layer, either
 * eagerly or with LazyWrite, and with the default or a given chunk size. AssertCells then checks
 * that the cell layer comes back with its map, ids, contour, class and features.
 */
using System;
using System.IO;
using System.Linq;
using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Classification.Features.Size;
using SharpAccessory.Imaging.IO;
using SharpAccessory.Imaging.Segmentation;
using Xunit;
using Color = System.Drawing.Color;

namespace SharpAccessory.Tests.Imaging
{
    public class MapFileTests : IDisposable
    {
        /// <summary>
        /// A random folder name per test instance keeps the files of different tests apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public MapFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static ObjectLayer Cells()
        {
            var map = new Map(300, 4);
            // Rows 1 and 2 hold id 7 for x < 150 and a large id for the rest. The only other pixel
            // is object 5 at (0, 3).
            for (int x = 0; x < 300; x++)
                map[x, 1] = map[x, 2] = x < 150 ? 7u : 0x01020304u;
            map[0, 3] = 5;
            var layer = Images.Layer(map);
            ObjectPixels.ProcessLayer(layer);
            // Only object 7 gets a class, so object 5 checks how an object without a class is read
            // back.
            layer.Objects.GetObjectById(7).Class = new Class("cell", Color.Green);
            return layer;
        }

        private string Write(bool lazy, int chunkSize)
        {
            // The file name carries lazy and chunkSize, so each variant writes its own file.
            string filename = Path.Combine(folder, $"{lazy}{chunkSize}.map");
            // A chunkSize of 0 selects the overload that takes no chunk size.
            using (var file = chunkSize == 0 ? MapFile.CreateNew(filename) : MapFile.CreateNew(filename, chunkSize))
            {
                file.LazyWrite = lazy;
                file.AddLayer("cells", Cells());
                // An 8x8 area in 4x4 tiles gives four objects, which are checked after Open.
                file.AddLayer("chessboard", new ChessboardSegmentation().Execute(new System.Drawing.Size(8, 8), new System.Drawing.Size(4, 4)));
                file.AddLayer("gone", Cells());
                // The deleted layer must not be found after the file is reopened.
                file.DeleteLayer("gone");
            }
            return filename;
        }

        private static void AssertCells(ObjectLayer read)
        {
            var original = Cells();
            // All 1200 = 300 × 4 pixels are compared, with index i read at x = i % 300 and y = i /
            // 300.
            Assert.Equal(Enumerable.Range(0, 1200).Select(i => original.Map[i % 300, i / 300]),
                         Enumerable.Range(0, 1200).Select(i => read.Map[i % 300, i / 300]));
            Assert.Equal(original.Objects.ToArray().Select(o => o.Id).OrderBy(i => i), read.Objects.ToArray().Select(o => o.Id).OrderBy(i => i));
            var cell = read.Objects.GetObjectById(7);
            Assert.Equal(original.Objects.GetObjectById(7).Contour.GetPoints(), cell.Contour.GetPoints());
            Assert.Equal(("cell", Color.Green.ToArgb()), (cell.Class.Name, cell.Class.Color.ToArgb()));
            // Object 7 has 150 pixels in each of two rows, 300 in all.
            Assert.Equal(300, cell.Features["ObjectPixels"].Value);
            Assert.Null(read.Objects.GetObjectById(5).Class);
            Assert.Equal(1, read.Objects.GetObjectById(5).Features["ObjectPixels"].Value);
        }

        [Fact]
        public void CreateNewAddLayerAndOpen_GiveBackMapsContoursClassesAndFeatures()
        {
            string filename = Write(false, 0);

            using (var file = MapFile.Open(filename))
            {
                Assert.True(file.CanChange);
                Assert.True(file.ContainsLayer("cells"));
                Assert.False(file.ContainsLayer("gone"));
                AssertCells(file.GetLayer("cells"));
                Assert.Equal(4, file.GetLayer("chessboard").Objects.Count);
                Assert.Throws<FileNotFoundException>(() => file.GetLayer("missing"));
                // Deleting through the opened file lasts, as the second Open shows.
                file.DeleteLayer("chessboard");
            }
            using (var file = MapFile.Open(filename))
                Assert.False(file.ContainsLayer("chessboard"));
        }

        [Fact]
        public void Open_ReadOnlyOrFromAStream_ReadsTheLayersButCannotChange()
        {
            string filename = Write(true, 100);

            // With read access only, CanChange is false and deleting throws.
            using (var file = MapFile.Open(filename, FileAccess.Read))
            {
                Assert.False(file.CanChange);
                AssertCells(file.GetLayer("cells"));
                Assert.Throws<InvalidOperationException>(() => file.DeleteLayer("cells"));
            }
            // A MemoryStream created as not writable also opens without change rights.
            using (var stream = new MemoryStream(File.ReadAllBytes(filename), false))
            using (var file = MapFile.Open(stream))
            {
                Assert.False(file.CanChange);
                AssertCells(file.GetLayer("cells"));
            }
            // Three arbitrary bytes are not accepted as a map file.
            Assert.Throws<InvalidDataException>(() => MapFile.Open(new MemoryStream(new byte[] { 1, 2, 3 })));
        }

        [Fact]
        public void LazyWrite_KeepsChangesUntilDisposeAndEndsWithTheSameFile()
        {
            string filename = Path.Combine(folder, "empty.map");
            // Creating a file and disposing it at once leaves the bytes of an empty map file.
            MapFile.CreateNew(filename).Dispose();
            byte[] empty = File.ReadAllBytes(filename);
            var stream = new MemoryStream();
            stream.Write(empty, 0, empty.Length);
            using (var file = MapFile.Open(stream))
            {
                file.LazyWrite = true;
                file.AddLayer("cells", Cells());
                // With LazyWrite on, the stream still holds exactly the empty file after AddLayer.
                Assert.Equal(empty, stream.ToArray());
            }
            // After Dispose, the added layer is present in the stream.
            Assert.True(MapFile.Open(new MemoryStream(stream.ToArray())).ContainsLayer("cells"));

            // Lazy and eager writes with the same chunk size give byte-identical files.
            Assert.Equal(File.ReadAllBytes(Write(false, 100)), File.ReadAllBytes(Write(true, 100)));
            // each entry starts at a chunk: smaller chunks than the default make a smaller file
            Assert.True(new FileInfo(Write(true, 100)).Length < new FileInfo(Write(true, 0)).Length);
        }
    }
}
