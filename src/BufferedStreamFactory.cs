using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

/// <summary>
/// Compressed streams: raw deflate data read into memory, a deflating writer, and the entries of
/// a ZIP archive.
/// </summary>
internal static class BufferedStreamFactory
{
    /// <summary>A .NET stream over a byte stream, for the framework's compression classes.</summary>
    private sealed class StreamAdapter : Stream
    {
        private readonly BinaryStream stream;

        public StreamAdapter(BinaryStream stream)
        {
            this.stream = stream;
        }

        public override bool CanRead => stream.CanRead;
        public override bool CanSeek => false;
        public override bool CanWrite => stream.CanWrite;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int done = 0;
            int value;
            while (done < count && (value = stream.ReadByte()) >= 0)
            {
                buffer[offset + done++] = (byte)value;
            }
            return done;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                stream.WriteByte((sbyte)buffer[offset + i]);
            }
        }

        public override void Flush() => stream.FlushOutput();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }

    /// <summary>A write-only stream that deflates its bytes into a target stream.</summary>
    private sealed class DeflateWriter : WriteonlyDataStreamBase
    {
        private BinaryStream target;
        private readonly bool disposeTarget;
        private DeflateStream deflate;
        private long position;

        public DeflateWriter(BinaryStream target, bool disposeTarget, int level)
        {
            this.target = target;
            this.disposeTarget = disposeTarget;
            CompressionLevel compression = level <= 0 ? CompressionLevel.NoCompression : level < 6 ? CompressionLevel.Fastest : level < 9 ? CompressionLevel.Optimal : CompressionLevel.SmallestSize;
            deflate = new DeflateStream(new StreamAdapter(target), compression, true);
        }

        public override bool CanSeek => false;
        public override long Length => position;
        public override FilePath Name => target == null ? FilePath.Empty : target.Name;

        public override long Position
        {
            get => position;
            set => ArchiveIoException.ThrowIfCannotSeek(this);
        }

        public override void WriteByte(sbyte value)
        {
            deflate.WriteByte((byte)value);
            position++;
        }

        public override void WriteBuffer(ByteBuffer buffer)
        {
            while (buffer.HasRemaining)
            {
                WriteByte(buffer.ReadByte());
            }
        }

        public override void FlushOutput() => deflate?.Flush();

        protected override void FinishWrite()
        {
            if (deflate != null)
            {
                deflate.Dispose();
                deflate = null;
            }
        }

        protected override void ReleaseResources()
        {
            Finish();
            if (disposeTarget && target != null)
            {
                target.Dispose();
            }
            target = null;
            base.ReleaseResources();
        }
    }

    private static byte[] ReadRest(BinaryStream stream)
    {
        var bytes = new MemoryStream();
        new StreamAdapter(stream).CopyTo(bytes);
        return bytes.ToArray();
    }

    private static BinaryStream FromBytes(byte[] bytes) => MemoryDataStream.FromBytes((sbyte[])(Array)bytes);

    /// <summary>
    /// Inflates the raw deflate data that starts at the stream's position into a memory stream.
    /// Size, when positive, is the expected uncompressed size; name and format serve the error.
    /// </summary>
    public static BinaryStream naa(BinaryStream stream, bool disposeSource, FilePath name, string format, long size)
    {
        try
        {
            var output = new MemoryStream(size > 0 && size < int.MaxValue ? (int)size : 4096);
            using (var inflate = new DeflateStream(new StreamAdapter(stream), CompressionMode.Decompress, true))
            {
                inflate.CopyTo(output);
            }
            return FromBytes(output.ToArray());
        }
        catch (InvalidDataException)
        {
            throw ArchiveIoException.FromKind("BufferedStreamFactory.Inflate", name ?? FilePath.None, FileErrorCode.CorruptedData);
        }
        finally
        {
            if (disposeSource)
            {
                stream.Dispose();
            }
        }
    }

    public static BinaryStream Compressed(BinaryStream stream, bool disposeSource, FilePath name, string format, long size) =>
        naa(stream, disposeSource, name, format, size);

    /// <summary>A stream whose bytes are deflated (level 0 to 9) into the target.</summary>
    public static BinaryStream Compressed(BinaryStream target, bool disposeTarget, int level) =>
        new DeflateWriter(target, disposeTarget, level);

    /// <summary>
    /// The buffered reader of a file. A byte stream carries no text encoding, so the character
    /// set only matters to the text readers made from it later.
    /// </summary>
    public static BinaryStream CreateReader(BinaryStream stream, string characterSet) => stream;

    /// <summary>The entry names of the ZIP archive in the rest of the stream.</summary>
    public static IReadOnlyList<string> ListEntries(BinaryStream stream)
    {
        using (var archive = new ZipArchive(new MemoryStream(ReadRest(stream)), ZipArchiveMode.Read))
        {
            var names = new ArrayList<string>(archive.Entries.Count);
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                names.Add(entry.FullName);
            }
            return names;
        }
    }

    /// <summary>The bytes of one entry of the ZIP archive in the rest of the stream.</summary>
    public static BinaryStream OpenEntry(BinaryStream stream, string entryName)
    {
        using (var archive = new ZipArchive(new MemoryStream(ReadRest(stream)), ZipArchiveMode.Read))
        {
            ZipArchiveEntry entry = archive.GetEntry(entryName);
            if (entry == null)
            {
                throw ArchiveIoException.FromKind("BufferedStreamFactory.OpenEntry", stream.Name, FileErrorCode.NotFound);
            }
            var output = new MemoryStream();
            using (Stream data = entry.Open())
            {
                data.CopyTo(output);
            }
            return FromBytes(output.ToArray());
        }
    }
}
