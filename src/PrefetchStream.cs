/// <summary>
/// Reads its source through one buffer, so that many small reads cost one large read.
/// </summary>
internal sealed class PrefetchStream : ReadonlyDataStreamBase
{
    [Borrowed]
    private BinaryStream source;
    private ByteBuffer buffer;
    private long position;

    public PrefetchStream([Borrowed] BinaryStream source, int bufferSize)
    {
        this.source = source;
        position = source.Position;
        buffer = ByteBuffer.Allocate(bufferSize);
        buffer.Rewind().Flip();
    }

    public override bool CanSeek => source.CanSeek;

    public override long Length => source.Length;

    public override FilePath Name => source.Name;

    /// <summary>
    /// Moving to another position drops the buffered bytes; the next read starts there.
    /// </summary>
    public override long Position
    {
        get => position;
        set
        {
            if (value == position)
                return;
            ArchiveIoException.ThrowIfCannotSeek(this);
            source.Position = value;
            position = value;
            buffer.Rewind().Flip();
        }
    }

    public override int ReadInto(ByteBuffer target)
    {
        if (!Fill())
            return 0;
        int count = MathUtil.Min(buffer.Remaining, target.Remaining);
        buffer.PutBuffer(target, count);
        position += count;
        return count;
    }

    public override int ReadByte()
    {
        if (!Fill())
            return -1;
        position++;
        return buffer.ReadByte() & 0xFF;
    }

    protected override void ReleaseResources()
    {
        source?.Dispose();
        source = null;
        buffer?.Dispose();
        buffer = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Refills an empty buffer from the source; false at the end of the source.
    /// </summary>
    private bool Fill()
    {
        if (buffer.HasRemaining)
            return true;
        buffer.Rewind();
        StreamExtensions.ReadAllEntries(source, buffer);
        buffer.Flip();
        return buffer.HasRemaining;
    }
}
