using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SharpAccessory.IO
{
    /// <summary>
    /// Represents a single file of named binary entries. The file starts with a directory of the
    /// entries; each entry's data then starts at a chunk of the size fixed when the file was created.
    /// </summary>
    public sealed class ContainerFile : IDisposable
    {
        #region Fields

        /// <summary>
        /// Specifies the chunk size of a new file in bytes.
        /// </summary>
        private const int DEFAULT_CHUNK_SIZE = 4096;

        /// <summary>
        /// Specifies the first bytes of a container file.
        /// </summary>
        private const string MAGIC = "SACF";

        /// <summary>
        /// Specifies the key of the message of a corrupt file.
        /// </summary>
        private const string FileCorrupt = "ContainerFile.FileCorrupt";

        /// <summary>
        /// Specifies the key of the message of a missing entry.
        /// </summary>
        private const string EntryNotFound = "ContainerFile.EntryNotFound";

        /// <summary>
        /// Specifies the key of the message of a change that is not allowed.
        /// </summary>
        private const string ReadOnly = "ContainerFile.ReadOnly";

        /// <summary>
        /// Stores the entries by name.
        /// </summary>
        private SortedDictionary<string, byte[]> entries;

        /// <summary>
        /// Stores the underlying stream.
        /// </summary>
        private Stream stream;

        /// <summary>
        /// Stores whether the stream is closed with this instance.
        /// </summary>
        private bool ownsStream;

        /// <summary>
        /// Stores the chunk size in bytes.
        /// </summary>
        private int chunkSize;

        /// <summary>
        /// Stores whether changes are kept in memory until the file is disposed.
        /// </summary>
        private bool lazyWrite;

        /// <summary>
        /// Stores whether there are changes that have not been written.
        /// </summary>
        private bool changed;

        /// <summary>
        /// Stores whether this instance has been disposed.
        /// </summary>
        private bool isDisposed;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether changes are kept in memory until the file is disposed; otherwise each
        /// change is written at once.
        /// </summary>
        public bool LazyWrite
        {
            get
            {
                return lazyWrite;
            }
            set
            {
                lazyWrite = value;
                if (!lazyWrite && changed)
                {
                    Write();
                }
            }
        }

        /// <summary>
        /// Gets whether entries can be added or deleted: false if the file has been opened read-only.
        /// </summary>
        public bool CanChange
        {
            get
            {
                return stream.CanWrite && stream.CanSeek;
            }
        }

        /// <summary>
        /// Gets whether this instance has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return isDisposed;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerFile"/> class.
        /// </summary>
        /// <param name="stream">The underlying stream.</param>
        /// <param name="ownsStream">Whether the stream is closed with this instance.</param>
        /// <param name="chunkSize">The chunk size of a new file; an existing file keeps its own.</param>
        private ContainerFile(Stream stream, bool ownsStream, int chunkSize)
        {
            this.stream = stream;
            this.ownsStream = ownsStream;
            this.chunkSize = chunkSize;
            entries = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens a container file from a stream; the stream stays open when the file is disposed.
        /// </summary>
        /// <param name="stream">The stream, positioned anywhere.</param>
        /// <returns>The container file; it can change if the stream can be written.</returns>
        public static ContainerFile Open(Stream stream)
        {
            Accessory.EnsureNotNull("stream", stream);
            ContainerFile file = new ContainerFile(stream, false, 0);
            file.Read();
            return file;
        }

        /// <summary>
        /// Opens a container file.
        /// </summary>
        /// <param name="filename">The path of the file.</param>
        /// <param name="mode">Read to read only, otherwise the file can change.</param>
        /// <returns>The container file.</returns>
        public static ContainerFile Open(string filename, FileAccess mode)
        {
            FileShare share = mode == FileAccess.Read ? FileShare.Read : FileShare.None;
            ContainerFile file = new ContainerFile(new FileStream(filename, FileMode.Open, mode, share), true, 0);
            try
            {
                file.Read();
            }
            catch (Exception)
            {
                file.stream.Dispose();
                throw;
            }
            return file;
        }

        /// <summary>
        /// Creates a new, empty container file with the default chunk size.
        /// </summary>
        /// <param name="filename">The path of the file; an existing file is replaced.</param>
        /// <returns>The container file.</returns>
        public static ContainerFile CreateNew(string filename)
        {
            return CreateNew(filename, DEFAULT_CHUNK_SIZE);
        }

        /// <summary>
        /// Creates a new, empty container file.
        /// </summary>
        /// <param name="filename">The path of the file; an existing file is replaced.</param>
        /// <param name="chunkSize">The size of a chunk in bytes; it remains invariant.</param>
        /// <returns>The container file.</returns>
        public static ContainerFile CreateNew(string filename, int chunkSize)
        {
            Accessory.CheckArgument("chunkSize", chunkSize, 1, int.MaxValue);
            ContainerFile file = new ContainerFile(new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None), true, chunkSize);
            file.Write();
            return file;
        }

        /// <summary>
        /// Adds an entry, or replaces the entry with the same name.
        /// </summary>
        /// <param name="name">The name of the entry.</param>
        /// <param name="data">The data of the entry.</param>
        public void AddFile(string name, byte[] data)
        {
            Accessory.EnsureNotNull("name", name);
            Accessory.EnsureNotNull("data", data);
            EnsureCanChange();
            entries[name] = (byte[]) data.Clone();
            OnChanged();
        }

        /// <summary>
        /// Gets whether an entry exists.
        /// </summary>
        /// <param name="name">The name of the entry.</param>
        /// <returns><c>true</c> if the entry exists; otherwise <c>false</c>.</returns>
        public bool ContainsFile(string name)
        {
            EnsureNotDisposed();
            return name != null && entries.ContainsKey(name);
        }

        /// <summary>
        /// Deletes an entry; a missing entry is ignored.
        /// </summary>
        /// <param name="name">The name of the entry.</param>
        public void DeleteFile(string name)
        {
            Accessory.EnsureNotNull("name", name);
            EnsureCanChange();
            if (entries.Remove(name))
            {
                OnChanged();
            }
        }

        /// <summary>
        /// Gets the data of an entry.
        /// </summary>
        /// <param name="name">The name of the entry.</param>
        /// <returns>A copy of the data.</returns>
        /// <exception cref="FileNotFoundException">The entry does not exist.</exception>
        public byte[] GetData(string name)
        {
            Accessory.EnsureNotNull("name", name);
            EnsureNotDisposed();
            byte[] data;
            if (!entries.TryGetValue(name, out data))
            {
                throw new FileNotFoundException(Internals.Strings[EntryNotFound, name], name);
            }
            return (byte[]) data.Clone();
        }

        /// <summary>
        /// Writes the pending changes and closes the file.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            if (changed)
            {
                Write();
            }
            if (ownsStream)
            {
                stream.Dispose();
            }
            isDisposed = true;
        }

        /// <summary>
        /// Notes a change and writes it unless the writing is lazy.
        /// </summary>
        private void OnChanged()
        {
            changed = true;
            if (!lazyWrite)
            {
                Write();
            }
        }

        /// <summary>
        /// Reads the chunk size, the directory and the entries.
        /// </summary>
        private void Read()
        {
            stream.Position = 0;
            BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
            try
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(MAGIC.Length)) != MAGIC)
                {
                    throw new InvalidDataException();
                }
                chunkSize = reader.ReadInt32();
                int count = reader.ReadInt32();
                string[] names = new string[count];
                long[] offsets = new long[count];
                int[] lengths = new int[count];
                for (int i = 0; i < count; i++)
                {
                    names[i] = reader.ReadString();
                    offsets[i] = (long) reader.ReadInt32() * chunkSize;
                    lengths[i] = reader.ReadInt32();
                }
                for (int i = 0; i < count; i++)
                {
                    stream.Position = offsets[i];
                    entries[names[i]] = reader.ReadBytes(lengths[i]);
                    if (entries[names[i]].Length != lengths[i])
                    {
                        throw new EndOfStreamException();
                    }
                }
            }
            catch (Exception e)
            {
                throw new InvalidDataException(Internals.Strings[FileCorrupt], e);
            }
        }

        /// <summary>
        /// Writes the whole file: the directory, then each entry from the start of a chunk.
        /// </summary>
        private void Write()
        {
            EnsureNotDisposed();
            MemoryStream directory = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(directory, Encoding.UTF8);
            writer.Write(Encoding.ASCII.GetBytes(MAGIC));
            writer.Write(chunkSize);
            writer.Write(entries.Count);
            foreach (KeyValuePair<string, byte[]> entry in entries)
            {
                writer.Write(entry.Key);
                writer.Write(0);
                writer.Write(entry.Value.Length);
            }

            int chunk = GetChunkCount(directory.Length);
            directory.Position = MAGIC.Length + 8;
            foreach (KeyValuePair<string, byte[]> entry in entries)
            {
                writer.Write(entry.Key);
                writer.Write(chunk);
                writer.Write(entry.Value.Length);
                chunk += GetChunkCount(entry.Value.Length);
            }

            stream.Position = 0;
            stream.SetLength(0);
            directory.WriteTo(stream);
            foreach (byte[] data in entries.Values)
            {
                stream.Position = (long) GetChunkCount(stream.Length) * chunkSize;
                stream.Write(data, 0, data.Length);
            }
            stream.Flush();
            changed = false;
        }

        /// <summary>
        /// Gets the number of chunks that a number of bytes takes.
        /// </summary>
        /// <param name="length">The number of bytes.</param>
        /// <returns>The number of chunks.</returns>
        private int GetChunkCount(long length)
        {
            return (int) ((length + chunkSize - 1) / chunkSize);
        }

        /// <summary>
        /// Ensures that the file is not disposed and can change.
        /// </summary>
        private void EnsureCanChange()
        {
            EnsureNotDisposed();
            if (!CanChange)
            {
                throw new InvalidOperationException(Internals.Strings[ReadOnly]);
            }
        }

        /// <summary>
        /// Ensures that the file is not disposed.
        /// </summary>
        private void EnsureNotDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException("ContainerFile");
            }
        }

        #endregion
    }
}
