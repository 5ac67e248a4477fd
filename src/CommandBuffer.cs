/// <summary>
/// Ring of int command words. Writers append and commit; the reader takes committed words in order.
/// </summary>
internal sealed class CommandBuffer : IBufferView
{
    private readonly int[] items;

    private long head;

    private long committed;

    private long tail;

    public CommandBuffer(int capacity)
    {
        this.items = new int[capacity];
    }

    /// <summary>Committed words not read yet.</summary>
    public int Available
    {
        get { return (int)(this.committed - this.head); }
    }

    /// <summary>Words that can still be written before the ring is full.</summary>
    public int FreeSpace
    {
        get { return this.items.Length - (int)(this.tail - this.head); }
    }

    public long ByteSize
    {
        get { return (long)this.items.Length * 4; }
    }

    public void Write(int value)
    {
        this.items[this.tail++ % this.items.Length] = value;
    }

    /// <summary>Makes the words written so far visible to the reader.</summary>
    public void Commit()
    {
        this.committed = this.tail;
    }

    public int Read()
    {
        return this.items[this.head++ % this.items.Length];
    }

    /// <summary>Drops the committed words, read or not; uncommitted words stay.</summary>
    public void Reset()
    {
        this.head = this.committed;
    }
}
