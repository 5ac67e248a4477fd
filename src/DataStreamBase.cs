/*
 * Gives each stream class derived from it shared behaviour built on four primitives: ReadInto,
 * ReadByte, WriteBuffer and WriteByte. Typed reads and writes of 16-, 32- and 64-bit integers and
 * of floats are composed byte by byte, in the order set by Endianness, which starts as
 * little-endian. Finish runs the FinishWrite hook and then FlushOutput, so subclasses put trailing
 * data out there. Helpers for copying, skipping, buffering and saving to a temporary file use the
 * same primitives, and a position stack lets seekable streams save and restore their place.
 */
using System;

internal abstract class DataStreamBase
    : DisposableBase, BinaryStream
{
    /// <summary>
    /// Byte order for the typed reads and writes below.
    /// </summary>
    private ByteOrder byteOrder;
    /// <summary>
    /// True once Finish has completed, so Finish never runs FinishWrite and FlushOutput a second
    /// time.
    /// </summary>
    private bool finished;
    /// <summary>
    /// Positions saved by PushPosition and restored by PopPosition, last in, first out.
    /// </summary>
    private IIndexedList<long> positionStack;

    public abstract bool CanRead { get; }
    public abstract bool CanSeek { get; }
    public abstract bool CanWrite { get; }
    public abstract long Length { get; }
    public abstract FilePath Name { get; }
    public abstract long Position { get; set; }

    public abstract int ReadInto(ByteBuffer buffer);

    public abstract int ReadByte();

    public abstract void WriteBuffer(ByteBuffer buffer);

    public abstract void WriteByte(sbyte value);

    public ByteOrder Endianness
    {
        get => byteOrder;
        set => byteOrder = value;
    }

    public bool IsFinished => finished;

    public BinaryStream ToDataStream() =>
        (BinaryStream)TryAcquire();

    /// <summary>
    /// A stream of known length no larger than bufferSize is read fully into memory and returned as
    /// a memory stream. ReadToBuffer then disposes this stream, so the caller must not use it
    /// afterwards. A length of zero is not treated as known, so such streams and larger ones are
    /// wrapped in a ReadAheadStream instead.
    /// </summary>
    public virtual BinaryStream CreateReadAhead(
        int bufferSize = 65536,
        int bufferCount = 16)
    {
        ArchiveIoException.ThrowIfCannotRead(this);
        long length = Length;
        bool small = length > 0 &&
            length <= bufferSize;
        return small
            ? MemoryDataStream.FromBuffer(ReadToBuffer())
            : new ReadAheadStream(this, bufferSize, bufferCount);
    }

    /// <summary>
    /// Follows the same rule as CreateReadAhead but uses a PrefetchStream for larger or unknown
    /// lengths. Here the read check happens only inside ReadToBuffer, on the small-stream path.
    /// </summary>
    public virtual BinaryStream CreateBuffered(
        int bufferSize = 65536)
    {
        long length = Length;
        bool small = length > 0 &&
            length <= bufferSize;
        return small
            ? MemoryDataStream.FromBuffer(ReadToBuffer())
            : new PrefetchStream(this, bufferSize);
    }

    /// <summary>
    /// Checks both directions here, then lets the source drive the copy.
    /// </summary>
    public virtual void CopyFrom(
        BinaryStream source)
    {
        ArchiveIoException.ThrowIfCannotWriteStream(this);
        ArchiveIoException.ThrowIfCannotRead(source);
        source.CopyTo(this);
    }

    /// <summary>
    /// Copies in 64 KiB chunks until ReadInto returns zero. The buffer is disposed even when a read
    /// or a write fails.
    /// </summary>
    public virtual void CopyTo(
        BinaryStream target)
    {
        ArchiveIoException.ThrowIfCannotRead(this);
        ArchiveIoException.ThrowIfCannotWriteStream(target);
        ByteBuffer buffer = null;
        try
        {
            buffer = ByteBuffer.Allocate(
                65536);
            while (true)
            {
                if (ReadInto(
                        buffer.Rewind()) == 0)
                    return;
                target.WriteBuffer(
                    buffer.Flip());
            }
        }
        finally
        {
            buffer?.Dispose();
        }
    }

    /// <summary>
    /// Runs at most once per stream, and only for writable streams. finished is set after both
    /// steps, so if either step throws, a later Finish tries again.
    /// </summary>
    public void Finish()
    {
        if (finished ||
            !CanWrite)
            return;
        FinishWrite();
        FlushOutput();
        finished = true;
    }

    [Hook]
    public virtual void FlushOutput() {}

    /// <summary>
    /// Restores the most recently pushed position and removes it from the stack. Both this and
    /// PushPosition require a seekable stream.
    /// </summary>
    public void PopPosition()
    {
        ArchiveIoException.ThrowIfCannotSeek(this);
        Position = positionStack.GetAt(
            positionStack.Length - 1);
        positionStack.RemoveRange(
            positionStack.Length - 1,
            1);
    }

    public void PushPosition()
    {
        ArchiveIoException.ThrowIfCannotSeek(this);
        positionStack.Add(
            Position);
    }

    /// <summary>
    /// Fills the buffer's remaining space completely and throws end-of-stream if input runs out
    /// first. Bytes read before that point stay in the buffer.
    /// </summary>
    public void ReadAll(
        ByteBuffer buffer)
    {
        while (buffer.HasRemaining)
            if (ReadInto(
                    buffer) == 0)
                throw ArchiveIoException.FromKind(
                    "DataStreamBase.ReadAll",
                    Name,
                    FileErrorCode.EndOfStream);
    }

    /// <summary>
    /// Reads four bytes in the current byte order and reinterprets their bits as a float.
    /// </summary>
    public float ReadSingle() =>
        PlatformInfo.BitsToSingle(
             ReadInt32());

    public virtual void ReadSingles(
        float[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            values[offset++] = ReadSingle();
    }

    public double ReadDouble() =>
        PlatformInfo.BitsToDouble(
            ReadInt64());

    public void ReadDoubles(
        double[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            values[offset++] = ReadDouble();
    }

    /// <summary>
    /// C# evaluates operands left to right, so the first ReadUInt8 gets the first byte in the
    /// stream. Big-endian bytes 0x12 0x34 give 0x1234; little-endian they give 0x3412.
    /// </summary>
    public virtual short ReadInt16()
    {
        if (byteOrder == ByteOrder.BigEndian)
        {
            return (short)
                ((ReadUInt8() << 8) |
                 ReadUInt8());
        }
        else
        {
            return (short)
                ( ReadUInt8() |
                 (ReadUInt8() << 8));
        }
    }

    public void ReadInt16Array(
        short[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            values[offset++] = ReadInt16();
    }

    public virtual int ReadInt32()
    {
        if (byteOrder == ByteOrder.BigEndian)
        {
            return
                (ReadUInt8() << 24) |
                (ReadUInt8() << 16) |
                (ReadUInt8() <<  8) |
                 ReadUInt8();
        }
        else
        {
            return
                 ReadUInt8() |
                (ReadUInt8() <<  8) |
                (ReadUInt8() << 16) |
                (ReadUInt8() << 24);
        }
    }

    public void ReadInt32Array(
        int[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            values[offset++] = ReadInt32();
    }

    public virtual long ReadInt64()
    {
        if (byteOrder == ByteOrder.BigEndian)
        {
            // The top four bytes are shifted as long so they reach bits 32 to 63. The lower ones
            // fit in an int without turning negative, since a byte shifted by 16 stays below 2^24.
            return
                ((long)ReadUInt8() << 56) |
                ((long)ReadUInt8() << 48) |
                ((long)ReadUInt8() << 40) |
                ((long)ReadUInt8() << 32) |
                ((long)ReadUInt8() << 24) |
                 (     ReadUInt8() << 16) |
                 (     ReadUInt8() <<  8) |
                 (     ReadUInt8());
        }
        else
        {
            return
                 (     ReadUInt8()) |
                 (     ReadUInt8() <<  8) |
                 (     ReadUInt8() << 16) |
                 ((long)ReadUInt8() << 24) |
                 ((long)ReadUInt8() << 32) |
                 ((long)ReadUInt8() << 40) |
                 ((long)ReadUInt8() << 48) |
                 ((long)ReadUInt8() << 56);
        }
    }

    public void ReadInt64Array(
        long[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            values[offset++] = ReadInt64();
    }

    /// <summary>
    /// Turns ReadByte's -1 end marker into an end-of-stream exception.
    /// </summary>
    public virtual sbyte ReadSByte()
    {
        int value = ReadByte();
        if (value == -1)
            throw ArchiveIoException.FromKind(
                "DataStreamBase.ReadInt8",
                Name,
                FileErrorCode.EndOfStream);
        return (sbyte)value;
    }

    public void ReadSByteArray(
        sbyte[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            values[offset++] = ReadSByte();
    }

    public virtual ByteBuffer ToBuffer() =>
         ReadToBuffer();

    public int ReadUInt16() =>
        ReadInt16() & 0xFFFF;

    /// <summary>
    /// Masking with the unsigned constant widens the result to long, so a stored 0xFFFFFFFF, read
    /// as -1, returns 4294967295.
    /// </summary>
    public long ReadUInt32() =>
        ReadInt32() & 0xFFFFFFFF;

    public int ReadUInt8() =>
        ReadSByte() & 0xFF;

    /// <summary>
    /// Seekable streams just move Position. Other readable streams read and discard up to 4 KiB at
    /// a time and throw if input ends before count bytes. A stream that can neither seek nor read
    /// throws.
    /// </summary>
    public virtual void Skip(
        long count)
    {
        if (count == 0)
            return;
        if (CanSeek)
        {
            Position = Position + count;
            return;
        }
        if (CanRead)
        {
            ByteBuffer buffer = null;
            try
            {
                buffer = ByteBuffer.Allocate(
                    4096);
                do
                {
                    int chunk = (int)MathUtil.Min(
                        count,
                        buffer.Capacity);
                    // SetWindow limits this read so it consumes no more than the bytes still to
                    // skip.
                    buffer.SetWindow(
                        0,
                        chunk);
                    chunk = ReadInto(
                        buffer);
                    if (chunk == 0)
                        throw ArchiveIoException.FromKind(
                            "DataStreamBase.Skip",
                            Name,
                            FileErrorCode.EndOfStream);
                    count -= chunk;
                } while (count > 0);
            }
            finally
            {
                buffer?.Dispose();
            }
            return;
        }
        throw ArchiveIoException.FromKind(
            "DataStreamBase.Skip",
            Name,
            FileErrorCode.NotReadable);
    }

    /// <summary>
    /// Copies the rest of this stream to a new temporary file with this stream's extension and
    /// returns its handle. A known length is preallocated. For small inputs, CreateReadAhead
    /// disposes this stream, as described there.
    /// </summary>
    public virtual FileHandle CopyToStore(
        bool deleteOnClose = true)
    {
        var extension = Name.GetExtension(
            '.');
        FileHandle handle = LocalFileSystem.CreateTempFile(
            extension,
            deleteOnClose);
        long length = Length;
        if (length > 0)
            handle.Preallocate(
                length);
        using BinaryStream source = CreateReadAhead();
        using BinaryStream target = handle.ToDataStream().OpenWriter(65536, true);
        source.CopyTo(
            target);
        // The writer is finished before returning so that buffered bytes reach the file.
        target.Finish();
        return handle;
    }

    public virtual Base85Encoding CreateTextReader(
        TextEncoding encoding) =>
        new EncodedTextStream(
            this,
            encoding);

    public void WriteSingle(
        float value) =>
        WriteInt32(
            PlatformInfo.SingleToBits(
                value));

    public virtual void WriteSingles(
        float[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            WriteSingle(
                values[offset++]);
    }

    public void WriteDouble(
        double value) =>
        WriteInt64(
            PlatformInfo.DoubleToBits(
                value));

    public virtual void WriteDoubles(
        double[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            WriteDouble(
                values[offset++]);
    }

    /// <summary>
    /// Writes mirror the reads: the high byte goes first when big-endian, the low byte first
    /// otherwise.
    /// </summary>
    public virtual void WriteInt16(
        short value)
    {
        if (byteOrder == ByteOrder.BigEndian)
        {
            WriteByte(
                (sbyte)(value >> 8));
            WriteByte(
                (sbyte) value);
        }
        else
        {
            WriteByte(
                (sbyte) value);
            WriteByte(
                (sbyte)(value >> 8));
        }
    }

    public virtual void WriteInt16Array(
        short[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            WriteInt16(
                values[offset++]);
    }

    public virtual void WriteInt32(
        int value)
    {
        if (byteOrder == ByteOrder.BigEndian)
        {
            WriteByte(
                (sbyte)(value >> 24));
            WriteByte(
                (sbyte)(value >> 16));
            WriteByte(
                (sbyte)(value >>  8));
            WriteByte(
                (sbyte) value);
        }
        else
        {
            WriteByte(
                (sbyte) value);
            WriteByte(
                (sbyte)(value >>  8));
            WriteByte(
                (sbyte)(value >> 16));
            WriteByte(
                (sbyte)(value >> 24));
        }
    }

    public virtual void WriteInt32Array(
        int[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            WriteInt32(
                values[offset++]);
    }

    public virtual void WriteInt64(
        long value)
    {
        if (byteOrder == ByteOrder.BigEndian)
        {
            WriteByte(
                (sbyte)(value >> 56));
            WriteByte(
                (sbyte)(value >> 48));
            WriteByte(
                (sbyte)(value >> 40));
            WriteByte(
                (sbyte)(value >> 32));
            WriteByte(
                (sbyte)(value >> 24));
            WriteByte(
                (sbyte)(value >> 16));
            WriteByte(
                (sbyte)(value >> 8));
            WriteByte(
                (sbyte) value);
        }
        else
        {
            WriteByte(
                (sbyte) value);
            WriteByte(
                (sbyte)(value >> 8));
            WriteByte(
                (sbyte)(value >> 16));
            WriteByte(
                (sbyte)(value >> 24));
            WriteByte(
                (sbyte)(value >> 32));
            WriteByte(
                (sbyte)(value >> 40));
            WriteByte(
                (sbyte)(value >> 48));
            WriteByte(
                (sbyte)(value >> 56));
        }
    }

    public virtual void WriteInt64Array(
        long[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            WriteInt64(
                values[offset++]);
    }

    public virtual void WriteSBytes(
        sbyte[] values,
        int offset,
        int count)
    {
        while (count-- > 0)
            WriteByte(
                values[offset++]);
    }

    /// <summary>
    /// New streams start little-endian with an empty position stack.
    /// </summary>
    protected DataStreamBase()
        : base(
            false)
    {
        byteOrder = ByteOrder.LittleEndian;
        positionStack = new ArrayList<long>(
            12);
    }

    protected override void ReleaseResources()
    {
        positionStack = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Subclasses that hold partial output write it here; Finish calls this before FlushOutput.
    /// </summary>
    [Hook]
    protected virtual void FinishWrite() {}

    /// <summary>
    /// Reads everything that is left into memory and returns it as a buffer. It disposes this
    /// stream in every case, including on failure.
    /// </summary>
    [Configure]
    [Releases]
    private ByteBuffer ReadToBuffer()
    {
        try
        {
            ArchiveIoException.ThrowIfCannotRead(this);
            using (var memory = new MemoryDataStream(65536))
            {
                CopyTo(memory);
                return memory.ToBuffer2();
            }
        }
        finally
        {
            Dispose();
        }
    }
}
