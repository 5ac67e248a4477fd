/// <summary>
/// Hands out slot indices, each tagged with a key; freed slots are reused first.
/// </summary>
internal sealed class FaceAllocator : IBufferView
{
    private readonly long[] keys;

    private readonly int[] free;

    /// <summary>Position of each slot in the free list, -1 while it is in use.</summary>
    private readonly int[] freeIndex;

    private int freeCount;

    private int count;

    private int usedCount;

    public FaceAllocator(int capacity)
    {
        this.keys = new long[capacity];
        this.free = new int[capacity];
        this.freeIndex = new int[capacity];
    }

    /// <summary>The slots handed out so far, free or not.</summary>
    public int Count
    {
        get { return this.count; }
    }

    public int UsedCount
    {
        get { return this.usedCount; }
    }

    public long ByteSize
    {
        get { return (long)this.keys.Length * 16; }
    }

    public long GetKey(int slot)
    {
        return this.keys[slot];
    }

    /// <summary>Returns a slot for the key, or -1 when all slots are in use.</summary>
    public int Allocate(long key)
    {
        int slot;
        if (this.freeCount > 0)
        {
            slot = this.free[--this.freeCount];
        }
        else if (this.count < this.keys.Length)
        {
            slot = this.count++;
        }
        else
        {
            return -1;
        }
        this.freeIndex[slot] = -1;
        this.keys[slot] = key;
        this.usedCount++;
        return slot;
    }

    public void Free(int slot)
    {
        if (this.freeIndex[slot] >= 0)
        {
            return;
        }
        this.freeIndex[slot] = this.freeCount;
        this.free[this.freeCount++] = slot;
        this.usedCount--;
    }

    /// <summary>Takes a freed slot back into use, keeping its key.</summary>
    public void Acquire(int slot)
    {
        int index = this.freeIndex[slot];
        if (index < 0)
        {
            return;
        }
        int last = this.free[--this.freeCount];
        this.free[index] = last;
        this.freeIndex[last] = index;
        this.freeIndex[slot] = -1;
        this.usedCount++;
    }
}
