/// <summary>
/// The ring of row slots of a background reader, under the names the reader uses; the counting
/// is done by <see cref="SlotRing"/>.
/// </summary>
internal sealed class SlotQueue : DisposableBase
{
    private SlotRing ring;

    /// <summary>A null slotLock gives the queue a lock of its own.</summary>
    public SlotQueue(int capacity, ThreadLock slotLock) : base(false)
    {
        ring = new SlotRing(capacity, slotLock);
    }

    public int WritableCount => ring.WritableCount;

    public int ReadableCount => ring.ReadableCount;

    public void Lock() => ring.Enter();

    public void Unlock() => ring.Exit();

    public void Wait() => ring.Wait();

    public void PulseAll() => ring.PulseAll();

    /// <summary>The next slot to fill.</summary>
    public int AcquireWrite(int count) => ring.NextWriteIndex(count);

    /// <summary>Publishes the slot just filled.</summary>
    public void ReleaseWrite() => ring.MarkWritten();

    /// <summary>The next published slot.</summary>
    public int AcquireRead(int count) => ring.NextReadIndex(count);

    /// <summary>Hands the slot just read back to the writer.</summary>
    public void ReleaseRead() => ring.MarkRead();

    protected override void ReleaseResources()
    {
        if (ring != null)
        {
            ring.Dispose();
            ring = null;
        }
        base.ReleaseResources();
    }
}
