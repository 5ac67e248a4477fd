/// <summary>
/// A seekable stream over a file, read and written at positions through one buffer. The buffer
/// holds either bytes read from the file at bufferStart, or bytes written at bufferStart that are
/// not yet in the file.
/// </summary>
internal sealed class BufferedFileStream : DataStreamBase
{
    private FileHandle file;
    private readonly bool shareable;
    private ByteBuffer buffer;
    private long bufferStart;
    private bool writing;
    private long position;

    /// <summary>
    /// A shareable stream holds a reference of the file (a fresh handle, or one its caller acquired)
    /// and disposes it with itself; otherwise the file stays open for its owner.
    /// </summary>
    public BufferedFileStream(FileHandle file, int capacity, bool shareable)
    {
        this.file = file;
        this.shareable = shareable;
        buffer = ByteBuffer.Allocate(capacity);
        buffer.Rewind().Flip();
    }

    public override bool CanRead => file.CanRead;

    public override bool CanSeek => true;

    public override bool CanWrite => file.CanWrite;

    public override long Length => writing ? MathUtil.Max(file.GetLength(), bufferStart + buffer.Position) : file.GetLength();

    public override FilePath Name => file.Path;

    public override long Position
    {
        get => position;
        set
        {
            if (value == position)
                return;
            if (writing)
                FlushWrites();
            else if (value >= bufferStart && value <= bufferStart + buffer.Limit)
            {
                buffer.Position = (int)(value - bufferStart);
                position = value;
                return;
            }
            else
                buffer.Rewind().Flip();
            position = value;
        }
    }

    public override int ReadInto(ByteBuffer target)
    {
        ArchiveIoException.ThrowIfCannotRead(this);
        if (!Fill())
            return 0;
        int count = MathUtil.Min(buffer.Remaining, target.Remaining);
        buffer.PutBuffer(target, count);
        position += count;
        return count;
    }

    public override int ReadByte()
    {
        ArchiveIoException.ThrowIfCannotRead(this);
        if (!Fill())
            return -1;
        position++;
        return buffer.ReadByte() & 0xFF;
    }

    public override void WriteBuffer(ByteBuffer source)
    {
        ArchiveIoException.ThrowIfCannotWrite(this);
        while (source.HasRemaining)
        {
            BeginWrite();
            int count = MathUtil.Min(buffer.Remaining, source.Remaining);
            source.PutBuffer(buffer, count);
            position += count;
        }
    }

    public override void WriteByte(sbyte value)
    {
        ArchiveIoException.ThrowIfCannotWrite(this);
        BeginWrite();
        buffer.PutByte(value);
        position++;
    }

    public override void FlushOutput()
    {
        if (writing)
            FlushWrites();
        file.Flush();
    }

    protected override void ReleaseResources()
    {
        if (file != null)
        {
            if (writing)
                FlushWrites();
            if (shareable)
                file.Dispose();
            file = null;
        }
        buffer?.Dispose();
        buffer = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Makes room to write at position: drops read-ahead bytes, and writes out a full buffer.
    /// </summary>
    private void BeginWrite()
    {
        if (writing && buffer.HasRemaining)
            return;
        if (writing)
            FlushWrites();
        buffer.Rewind();
        bufferStart = position;
        writing = true;
    }

    private void FlushWrites()
    {
        int count = buffer.Position;
        if (count > 0)
            file.Write(bufferStart, buffer, 0, count);
        writing = false;
        buffer.Rewind().Flip();
        bufferStart = position;
    }

    private bool Fill()
    {
        if (writing)
            FlushWrites();
        if (buffer.HasRemaining)
            return true;
        buffer.Rewind();
        bufferStart = position;
        int count = file.Read(position, buffer, 0, buffer.Capacity);
        buffer.Limit = count;
        buffer.Position = 0;
        return count > 0;
    }
}
