/*
 * Encrypts or decrypts data in fixed-size blocks over a borrowed inner stream, with the direction
 * set by the codec's Kind. On writes, plaintext collects in blockBuffer. WriteBlock pads it with
 * random bytes, XORs it with the previous encoded block, runs the codec into dataBuffer, and
 * writes the result followed by a var-int count of padding bytes. On reads, ReadBlock reverses
 * this: it reads one encoded block and its padding count, decodes it, XORs it with the previous
 * encoded block kept in chainBuffer, and drops the padding. FinishWrite writes a partial last
 * block.
 */
using System;

internal sealed class BlockCipherStream
    : DataStreamBase
{
    /// <summary>
    /// Transforms one block per CopyTo call; its Kind decides whether the stream reads or writes.
    /// </summary>
    private IByteRegion codec;
    [Borrowed]
    private ByteBuffer blockBuffer;
    /// <summary>
    /// On reads, holds the previous encoded block, which is XORed into the next decoded one.
    /// </summary>
    [Borrowed]
    private ByteBuffer chainBuffer;
    /// <summary>
    /// On reads, holds the decoded bytes of the current block waiting to be handed out. On writes,
    /// holds the last encoded block, which also serves as the chain value for the next one.
    /// </summary>
    [Borrowed]
    private ByteBuffer dataBuffer;
    private long position;
    private RandomSource random;
    [Borrowed]
    private BinaryStream inner;

    public override bool CanRead =>
        codec.Kind == PayloadKind.Decode;
    public override bool CanSeek =>
        false;
    public override bool CanWrite =>
        codec.Kind == PayloadKind.Encode;
    public override long Length =>
        0L;
    public override FilePath Name =>
        inner.Name;

    public override long Position
    {
        get => position;
        set
        {
            if (position != value)
                throw ArchiveIoException.ForAccessDenied(
                    "DataStream_BlockCodec.Position",
                    Name);
        }
    }

    public override void FlushOutput() =>
        inner.FlushOutput();

    /// <summary>
    /// Hands out decoded bytes and reads a new block each time dataBuffer is empty. It stops early
    /// only at the end of the inner stream.
    /// </summary>
    public override int ReadInto(
        ByteBuffer buffer)
    {
        ArchiveIoException.ThrowIfCannotRead(this);
        int requested, total = 0;
        while ((requested = buffer.Remaining) > 0)
        {
            int available;
            if ((available = dataBuffer.Remaining) == 0 &&
                (available = ReadBlock()) == 0)
                break;
            int count = MathUtil.Min(
                requested,
                available);
            total += count;
            dataBuffer.PutBuffer(
                buffer,
                count);
        }
        position += total;
        return total;
    }

    public override int ReadByte()
    {
        ArchiveIoException.ThrowIfCannotRead(this);
        if (!dataBuffer.HasRemaining &&
            ReadBlock() == 0)
            return -1;
        position++;
        return dataBuffer.ReadByte() & 0xFF;
    }

    /// <summary>
    /// Fills blockBuffer and encodes it as soon as it is full, so only FinishWrite ever writes a
    /// block that is not full of data.
    /// </summary>
    public override void WriteBuffer(
        ByteBuffer buffer)
    {
        ArchiveIoException.ThrowIfCannotWriteStream(this);
        int requested;
        while ((requested = buffer.Remaining) > 0)
        {
            int space;
            if ((space = blockBuffer.Remaining) == 0)
                space = WriteBlock();
            int count = MathUtil.Min(
                requested,
                space);
            buffer.PutBuffer(
                blockBuffer,
                count);
            position += count;
        }
    }

    public override void WriteByte(
        sbyte value)
    {
        ArchiveIoException.ThrowIfCannotWriteStream(this);
        if (!blockBuffer.HasRemaining)
            WriteBlock();
        blockBuffer.PutByte(
            value);
        position++;
    }

    /// <summary>
    /// Errors from Finish are logged rather than thrown, so the inner stream and the buffers are
    /// still released.
    /// </summary>
    protected override void ReleaseResources()
    {
        try
        {
            Finish();
        }
        catch (ArchiveIoException ex)
        {
            if (Logger.IsEnabled(
                    DisposableBase.TypeTag))
            {
                Logger.Warn(
                    DisposableBase.TypeTag,
                    ex);
            }
        }
        inner?.Dispose();
        inner = null;
        blockBuffer?.Dispose();
        blockBuffer = null;
        dataBuffer?.Dispose();
        dataBuffer = null;
        chainBuffer?.Dispose();
        chainBuffer = null;
        codec = null;
        random = null;
        base.ReleaseResources();
    }

    protected override void FinishWrite()
    {
        // Writes the trailing partial block. An empty blockBuffer writes nothing, which keeps the
        // padding of every written block below the block size.
        if (codec.Kind == PayloadKind.Encode &&
            blockBuffer.Position > 0)
            WriteBlock();
    }

    /// <summary>
    /// XORs target in place, from its position to its limit, with bytes read from key: eight at a
    /// time, then one at a time. Target ends at its limit, and key advances by the same count.
    /// </summary>
    private static void XorInto(
        ByteBuffer target,
        ByteBuffer key)
    {
        while (target.Remaining >= 8)
            target.PutLong(
                target.GetInt64At(
                        target.Position) ^ key.ReadInt64());
        while (target.HasRemaining)
            target.PutByte(
                (sbyte)(target.GetByteAt(
                              target.Position) ^ key.ReadByte()));
    }

    private ArchiveIoException CreateFormatError(
        string message) =>
        ArchiveIoException.ForInvalidFile(
            message,
            inner.Name,
            "BCS",
            null);

    /// <summary>
    /// Returns the number of decoded bytes now readable, or zero at the end of the inner stream.
    /// </summary>
    private int ReadBlock()
    {
        int padding, read;
        if ((read = StreamExtensions.ReadAllEntries(
                inner,
                blockBuffer.Rewind())) == 0)
            return 0;
        padding = (int)ArrayUtil.ReadVarInt64(
            inner);
        // A block must be full length, and its padding must leave at least one data byte; anything
        // else is a format error.
        if (padding < 0 ||
            padding >= read ||
            read != blockBuffer.Capacity)
            throw CreateFormatError(
                "DataStream_BlockCodec.ProcessBlockRead");
        dataBuffer.Rewind();
        codec.CopyTo(
            blockBuffer.Rewind(),
            dataBuffer);
        dataBuffer.Rewind();
        XorInto(
            dataBuffer,
            chainBuffer.Rewind());
        // The encoded block just read becomes the chain value for the next block, matching what
        // WriteBlock XORs on the write side.
        chainBuffer.Rewind();
        chainBuffer.PutFromBuffer(
            blockBuffer.Rewind(),
            -1);
        // Padding sits at the end of the block. Example: a 16-byte block with padding 5 leaves 11
        // readable bytes.
        if (padding > 0)
        {
            if (dataBuffer.Position <= padding)
                throw CreateFormatError(
                    "DataStream_BlockCodec.ProcessBlockRead");
            dataBuffer.Position = dataBuffer.Position - padding;
        }
        dataBuffer.Flip();
        return
            dataBuffer.Remaining;
    }

    /// <summary>
    /// Returns the block space free after writing, which is the whole block because blockBuffer is
    /// rewound.
    /// </summary>
    private int WriteBlock()
    {
        // The unfilled bytes count as padding, and their count is written after the block so the
        // reader can discard them. They are filled with random values.
        int padding = blockBuffer.Remaining;
        while (blockBuffer.Remaining >= 4)
            blockBuffer.PutInt32(
                random.NextInt());
        while (blockBuffer.HasRemaining)
            blockBuffer.PutByte(
                (sbyte)random.NextInt());
        blockBuffer.Flip();
        // dataBuffer still holds the previous encoded block, which acts as the chain value before
        // this block's output overwrites it.
        XorInto(
            blockBuffer,
            dataBuffer.Rewind());
        blockBuffer.Flip();
        codec.CopyTo(
            blockBuffer,
            dataBuffer.Rewind());
        inner.WriteBuffer(
            dataBuffer.Flip());
        ArrayUtil.WriteVarInt64(
            inner,
            padding);
        blockBuffer.Rewind();
        return
            blockBuffer.Remaining;
    }
}
