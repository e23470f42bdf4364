using System;
using System.Collections.Generic;
using SharpAccessory.Imaging.Segmentation;
using SharpAccessory.IO;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using SharpAccessory.Imaging.Classification;
using SharpAccessory.Imaging.Processors;

namespace SharpAccessory.Imaging.IO
{
    /// <summary>
    /// Implements an image layer map file used to export and store image maps to harddisk.
    /// </summary>
    public sealed class MapFile : IDisposable
    {
        #region Constants

        /// <summary>
        /// Key of the localized message in Internals.Strings; it is formatted with the message of
        /// the caught exception.
        /// </summary>
        private const string FileCorrupt = "MapFile.FileCorrupt";

        #endregion Constants

        #region Fields

        /// <summary>
        /// The container owns the storage. Dispose, IsDisposed and the other properties all go to
        /// it.
        /// </summary>
        private ContainerFile file;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MapFile"/> class.
        /// </summary>
        /// <param name="file">The container file.</param>
        public MapFile(ContainerFile file)
        {
            Accessory.EnsureNotNull("file", file);
            this.file = file;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether layer changes are performed immediately to the storage or only in memory.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if layer changes are performed immediately to the storage; otherwise, <c>false</c>.
        /// </value>
        public bool LazyWrite
        {
            get { return file.LazyWrite; }
            set { file.LazyWrite = value; }
        }

        /// <summary>
        /// Gets a value indicating whether unlocked layers can be added to / deleted from the <see cref="MapFile"/>.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if layers can be added / deleted; otherwise, <c>false</c>.
        /// </value>
        public bool CanChange
        {
            get { return file.CanChange; }
        }

        /// <summary>
        /// Gets the container file which holds the layers.
        /// </summary>
        public ContainerFile Container
        {
            get { return file; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has disposed.
        /// </summary>
        /// <value><c>true</c> if this instance has been disposed; otherwise, <c>false</c>.</value>
        public bool IsDisposed
        {
            get { return file.IsDisposed; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Opens the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>A <see cref="MapFile"/>.</returns>
        public static MapFile Open(Stream stream)
        {
            Accessory.EnsureNotNull("stream", stream);
            ContainerFile file = ContainerFile.Open(stream);
            return new MapFile(file);
        }

        /// <summary>
        /// Opens the <see cref="MapFile"/> with the specified file name.
        /// </summary>
        /// <param name="filename">The filename of the <see cref="MapFile"/> to open.</param>
        /// <returns>
        /// A <see cref="MapFile"/>.
        /// </returns>
        public static MapFile Open(string filename)
        {
            return Open(filename, FileAccess.ReadWrite);
        }

        /// <summary>
        /// Opens the <see cref="MapFile"/> with the specified file name and the specified access mode.
        /// </summary>
        /// <param name="filename">The filename of the <see cref="MapFile"/> to open.</param>
        /// <param name="mode">The mode (whether to open the <see cref="MapFile"/> in read-write or read-only mode).</param>
        /// <returns>A <see cref="MapFile"/>.</returns>
        public static MapFile Open(string filename, FileAccess mode)
        {
            ContainerFile file = ContainerFile.Open(filename, mode);
            return new MapFile(file);
        }

        /// <summary>
        /// Creates a new <see cref="MapFile"/> with the specified file name.
        /// </summary>
        /// <param name="filename">The filename of the <see cref="MapFile"/>.</param>
        /// <returns>A <see cref="MapFile"/>.</returns>
        public static MapFile CreateNew(string filename)
        {
            ContainerFile file = ContainerFile.CreateNew(filename);
            return new MapFile(file);
        }

        /// <summary>
        /// Creates a new <see cref="MapFile"/> with the specified file name, chunk size.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="chunkSize">Size of a lower level chunk in bytes. The chunk size remains invariant for a <see cref="MapFile"/>.</param>
        /// <returns>A <see cref="MapFile"/>.</returns>
        public static MapFile CreateNew(string filename, int chunkSize)
        {
            ContainerFile file = ContainerFile.CreateNew(filename, chunkSize);
            return new MapFile(file);
        }

        /// <summary>
        /// Adds a layer to the <see cref="MapFile"/>.
        /// </summary>
        /// <param name="name">The layer name.</param>
        /// <param name="layer">The layer to be added.</param>
        /// <exception cref="ArgumentNullException"><paramref name="layer"/> is null.</exception>
        public void AddLayer(string name, ObjectLayer layer)
        {
            Accessory.EnsureNotNull("layer", layer);

            // A layer is stored as two entries: name.map holds a PNG of the map and name.xml holds
            // the compressed learning samples. ContainsLayer, GetLayer and DeleteLayer all rely on
            // this pair of names.
            using (Bitmap img = layer.CreateMapImage())
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    // PNG is lossless, so the pixel values read back in ReloadLayer match the
                    // saved ones.
                    img.Save(memStream, ImageFormat.Png);
                    file.AddFile(name + ".map", memStream.ToArray());
                }
            }

            // write learning samples to storage
            LearningSampleFile samples = LearningSampleFile.Empty;
            samples.Samples.AddRange(layer.CreateLearningSamples());
            byte[] data = samples.SaveToBuffer();
            // compress the binary data
            data = Io.Compress(data);
            // store the file
            file.AddFile(name + ".xml", data);

        }

        /// <summary>
        /// Determines whether the <see cref="MapFile"/> contains an image layer with the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// <c>true</c> if exists; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsLayer(string name)
        {
            // A layer counts as present only when both of its entries exist.
            if (!file.ContainsFile(name + ".map"))
                return false;

            if (!file.ContainsFile(name + ".xml"))
                return false;

            return true;
        }

        /// <summary>
        /// Deletes the image layer from the <see cref="MapFile"/> if the file is not locked (s. <see cref="CanChange"/>).
        /// </summary>
        /// <param name="name">The name.</param>
        public void DeleteLayer(string name)
        {
            file.DeleteFile(name + ".map");
            file.DeleteFile(name + ".xml");
        }

        /// <summary>
        /// Releases all resources.
        /// </summary>
        public void Dispose()
        {
            file.Dispose();
        }

        /// <summary>
        /// Gets the image layer with the specified name.
        /// </summary>
        /// <param name="name">The image layer name.</param>
        /// <returns>The image layer with the specified name.</returns>
        /// <exception cref="ObjectDisposedException">This instance is disposed.</exception>
        public ObjectLayer GetLayer(string name)
        {
            // Only GetLayer checks disposal itself; the other members leave that to the container.
            EnsureNotDisposed();

            ObjectLayer layer;
            // A missing entry surfaces as FileNotFoundException. Any other failure while decoding
            // is reported as a corrupt file.
            try
            {
                byte[] data = file.GetData(name + ".map");
                layer = ReloadLayer(data);

                //get learning sample data
                data = file.GetData(name + ".xml");
                data = Io.Decompress(data);
                ReloadFeatures(layer, data);
            }
            catch (FileNotFoundException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new Exception(Internals.Strings[FileCorrupt, e.Message]);
            }
            return layer;
        }

        /// <summary>
        /// Samples whose id has no object in the layer are ignored. The class name "&lt;null&gt;"
        /// leaves the object's class untouched. Features are appended, so loading twice into the
        /// same layer adds them twice.
        /// </summary>
        private void ReloadFeatures(ObjectLayer layer, byte[] data)
        {
            LearningSampleFile samples = LearningSampleFile.FromBuffer(data);
            for (int i = 0; i < samples.Samples.Count; i++)
            {
                LearningSample sample = samples.Samples[i];
                if (layer.Objects.Contains(sample.Id))
                {
                    ImageObject obj = layer.Objects.GetObjectById(sample.Id);
                    if (sample.Class.Name != "<null>")
                    {
                        obj.Class = sample.Class;
                    }
                    for (int k = 0; k < sample.Features.Count; k++)
                    {
                        obj.Features.Add(sample.Features[k]);
                    }
                }
            }
        }

        private ObjectLayer ReloadLayer(byte[] data)
        {
            // Load map image
            MemoryStream stream = new MemoryStream(data);
            // The bitmap reads from the stream for its whole lifetime, so the stream is disposed
            // only after the bitmap.
            Bitmap bmp = new Bitmap(stream);

            BitmapProcessor processor = new BitmapProcessor(bmp);
            int height = processor.Height;
            int width = processor.Width;

            // RECONSTRUCT MAP AND OBJECTS
            uint pixel;
            Map map = new Map(width, height);
            List<ImageObject> objects = new List<ImageObject>();
            HashSet<uint> processed = new HashSet<uint>();

            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    pixel = processor.GetPixel(x, y);
                    // Pixel value 0 is background. Every other full 32-bit pixel value, alpha
                    // included, is used as an object id.
                    if (pixel != 0)
                    {
                        map[x, y] = pixel;
                        // One object per distinct id, ordered by the first pixel of that id in
                        // row-major order.
                        if (!processed.Contains(pixel))
                        {
                            objects.Add(new ImageObject(pixel));
                            processed.Add(pixel);
                        }
                    }
                }

            // Dispose un-managed resources
            processor.Dispose();
            bmp.Dispose();
            stream.Dispose();

            map.Seal();

            ObjectLayer layer = new ObjectLayer(map, objects.ToArray());

            // Contour tracing for all objects
            layer = new ContourTracing().Execute(layer);

            return layer;
        }

        private void EnsureNotDisposed()
        {
            if (IsDisposed)
                throw new ObjectDisposedException("MapFile");
        }

        #endregion Methods
    }
}
