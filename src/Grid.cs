using System.Collections.Generic;

/// <summary>
/// A fixed set of slots of planted data, each holding one block of up to BlockSize items under a
/// long key. When no slot is free, the slots are reclaimed in turn.
/// </summary>
internal sealed class Grid
{
    private readonly long[] keys;

    private readonly bool[] used;

    private readonly ByteBuffer[] blocks;

    private readonly Dictionary<long, int> slots = new Dictionary<long, int>();

    private readonly Stack<int> free = new Stack<int>();

    private readonly int blockSize;

    private readonly int itemSize;

    /// <summary>The next slot to reclaim when none is free.</summary>
    private int victim;

    public Grid(int capacity, int blockSize, int itemSize)
    {
        this.keys = new long[capacity];
        this.used = new bool[capacity];
        this.blocks = new ByteBuffer[capacity];
        this.blockSize = blockSize;
        this.itemSize = itemSize;
        for (int i = capacity - 1; i >= 0; i--)
        {
            this.free.Push(i);
        }
    }

    public int Capacity
    {
        get { return this.keys.Length; }
    }

    /// <summary>The most items one slot holds.</summary>
    public int BlockSize
    {
        get { return this.blockSize; }
    }

    /// <summary>The key a slot holds; -1 for a free slot.</summary>
    public long GetKey(int slot)
    {
        return this.used[slot] ? this.keys[slot] : -1L;
    }

    /// <summary>
    /// The slot holding the key. When there is none: with create set, a slot is taken for the key
    /// and returned as -2 - slot; otherwise -1.
    /// </summary>
    public int FindSlot(long key, bool create)
    {
        int slot;
        if (this.slots.TryGetValue(key, out slot))
        {
            return slot;
        }
        if (!create)
        {
            return -1;
        }
        if (this.free.Count > 0)
        {
            slot = this.free.Pop();
        }
        else
        {
            slot = this.victim;
            this.victim = (this.victim + 1) % this.keys.Length;
            this.slots.Remove(this.keys[slot]);
        }
        this.keys[slot] = key;
        this.used[slot] = true;
        this.slots[key] = slot;
        return -2 - slot;
    }

    /// <summary>Frees the slot of the key, if any.</summary>
    public void Release(long key)
    {
        int slot;
        if (!this.slots.TryGetValue(key, out slot))
        {
            return;
        }
        this.slots.Remove(key);
        this.used[slot] = false;
        this.blocks[slot] = null;
        this.free.Push(slot);
    }

    /// <summary>A buffer for count items (at most BlockSize) in the slot, replacing its earlier block.</summary>
    public ByteBuffer Allocate(int slot, int count)
    {
        ByteBuffer block = ByteBuffer.Allocate(MathUtil.Min(count, this.blockSize) * this.itemSize);
        this.blocks[slot] = block;
        return block;
    }
}
