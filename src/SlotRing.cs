/// <summary>
/// Counts the slots of a ring of buffers shared by one writer and one reader. The writer takes
/// slot indices with NextWriteIndex and publishes each filled slot with MarkWritten; the reader
/// takes published slots with NextReadIndex and hands each back with MarkRead. Enter, Exit, Wait
/// and PulseAll guard the counts.
/// </summary>
internal sealed class SlotRing : DisposableBase
{
    private readonly int capacity;
    private ThreadLock ringLock;
    private readonly bool ownsLock;
    private int writeIndex, readIndex;
    private long written, taken, released;

    /// <summary>
    /// A null ringLock gives the ring a lock of its own.
    /// </summary>
    public SlotRing(int capacity, ThreadLock ringLock) : base(false)
    {
        this.capacity = capacity;
        ownsLock = ringLock == null;
        this.ringLock = ringLock ?? new ThreadLock();
    }

    /// <summary>Slots free for the writer: those not holding published data still in use.</summary>
    public int WritableCount => capacity - (int)(written - released);

    /// <summary>Published slots the reader has not taken yet.</summary>
    public int ReadableCount => (int)(written - taken);

    public void Enter() => ringLock.Enter();

    public void Exit() => ringLock.Exit();

    public void Wait() => ringLock.Wait(50);

    public void PulseAll() => ringLock.PulseAll();

    /// <summary>Returns the next slot to fill and moves past count slots.</summary>
    public int NextWriteIndex(int count)
    {
        int index = writeIndex;
        writeIndex = (writeIndex + count) % capacity;
        return index;
    }

    /// <summary>Returns the next published slot and moves past count slots.</summary>
    public int NextReadIndex(int count)
    {
        int index = readIndex;
        readIndex = (readIndex + count) % capacity;
        taken += count;
        return index;
    }

    public void MarkWritten() => written++;

    public void MarkRead() => released++;

    protected override void ReleaseResources()
    {
        if (ownsLock && ringLock != null)
        {
            ringLock.Dispose();
        }
        ringLock = null;
        base.ReleaseResources();
    }
}
