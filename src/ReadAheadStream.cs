using System.IO;

/// <summary>
/// Reads the source ahead on a background job into a ring of fixed-size buffers. It is
/// forward-only, and setting Position to its current value is the only write it accepts.
/// </summary>
internal sealed class ReadAheadStream
    : ReadonlyDataStreamBase, IWorkItem
{
    [Borrowed]
    private SlotRing slots;
    [Borrowed]
    private ByteBuffer[] buffers;
    private ByteBuffer current;
    private bool endReached;
    private long position;
    private int readable;
    [Borrowed]
    private BinaryStream source;
    [Borrowed]
    private Job job;

    public override bool CanSeek =>
        false;
    public override long Length =>
        source.Length;
    public override FilePath Name =>
        source.Name;

    public override long Position
    {
        get => position;
        set
        {
            if (position != value)
                throw ArchiveIoException.ForAccessDenied(
                    "DataStream_Background.Position",
                    Name);
        }
    }

    /// <summary>
    /// Already prefetched; wrapping again would only add a second worker.
    /// </summary>
    public override BinaryStream CreateReadAhead(
        int bufferSize = 65536,
        int bufferCount = 16) =>
         this;

    public override BinaryStream CreateBuffered(
        int bufferSize = 65536) =>
         this;

    public override int ReadInto(
        ByteBuffer buffer)
    {
        if (!AcquireBuffer())
            return 0;
        int count = MathUtil.Min(
            current.Remaining,
            buffer.Remaining);
        current.PutBuffer(
            buffer,
            count);
        position += count;
        return count;
    }

    public void Prepare()
    {
    }

    public void Execute(
        RunContext context)
    {
        while (true)
        {
            slots.Enter();
            int free;
            try
            {
                // Holds the ring lock only while waiting for free slots. The source is read
                // outside the lock so the reader is not blocked during I/O.
                while ((free = slots.WritableCount) == 0)
                {
                    if (context.IsCancelled)
                        return;

                    slots.Wait();
                }
            }
            finally
            {
                slots.Exit();
            }
            while (free-- > 0)
            {
                ByteBuffer buffer = buffers[slots.NextWriteIndex(
                    1)];
                buffer.Rewind();
                int missing = buffer.Remaining;
                missing -= StreamExtensions.ReadAllEntries(
                    source,
                    buffer);
                buffer.Flip();
                slots.Enter();
                try
                {
                    // A short fill means the source is exhausted. The flag is set under the lock
                    // together with the slot publish, so the reader sees both at the same time.
                    endReached = missing > 0;
                    slots.MarkWritten();
                    slots.PulseAll();
                    if (endReached)
                        return;
                }
                finally
                {
                    slots.Exit();
                }
            }
        }
    }

    public override int ReadByte()
    {
        if (!AcquireBuffer())
            return -1;
        position++;
        return current.ReadByte() & 0xFF;
    }

    public void Begin()
    {
    }

    protected override void ReleaseResources()
    {
        job?.Dispose();
        job = null;
        slots?.Dispose();
        slots = null;
        if (buffers != null)
        {
            DisposableHelper<ByteBuffer>.DisposeArray(
                buffers);
            buffers = null;
        }
        source?.Dispose();
        source = null;
        current = null;
        base.ReleaseResources();
    }

    internal ReadAheadStream(
        [Borrowed] BinaryStream source,
        int bufferSize,
        int bufferCount)
    {
        this.source = source;
        buffers = new ByteBuffer[bufferCount];
        for (int i = 0; i < buffers.Length; i++)
            buffers[i] = ByteBuffer.Allocate(
                bufferSize);
        slots = new SlotRing(
            bufferCount,
            null);
        job = Job.Create(
            "DataStream_Background",
            this,
            null,
            RunFlags.Background | RunFlags.LongRunning);
        job.IsDaemon = false;
        job.Start();
    }

    private bool AcquireBuffer()
    {
        if (current != null)
        {
            if (current.HasRemaining)
                return true;
            // A fully consumed buffer is handed back to the worker before the next buffer is
            // taken.
            slots.Enter();
            try
            {
                slots.MarkRead();
                slots.PulseAll();
            }
            finally
            {
                slots.Exit();
            }
        }
        if (readable == 0)
        {
            slots.Enter();
            try
            {
                ErrorInfo error;
                while ((readable = slots.ReadableCount) == 0)
                {
                    // End of data is reported only when no filled slot is left, so buffers
                    // published before the end are still drained.
                    if (endReached)
                        return false;
                    slots.Wait();
                    // A failure in the worker surfaces here after a wake-up, as an exception on
                    // the reading thread.
                    if ((error = job.Error) != null)
                    {
                        throw ArchiveIoException.ForFileErrorText(
                            "DataStream_Background.ReadBuffer",
                            Name,
                            error.Message);
                    }
                }
            }
            finally
            {
                slots.Exit();
            }
        }
        // readable counts slots confirmed under the lock, so later buffers can be taken without
        // locking again.
        readable--;
        current = buffers[slots.NextReadIndex(
            1)];
        return true;
    }
}
