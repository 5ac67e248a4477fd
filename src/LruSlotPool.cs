/// <summary>
/// Pool of slots with least-recently-used eviction.
/// </summary>
sealed class LruSlotPool :
    IBufferView,
    IAllocator
{
    private readonly int bucketCount;
    private readonly int slotCount;

    private int lruCount;

    /// <summary>
    /// Maximum number of slots kept in the LRU list.
    /// </summary>
    private readonly int lruLimit;

    private int lruHead;

    /// <summary>
    /// Circular doubly linked LRU list, where -1 in both arrays marks a slot outside it. lruHead is
    /// the oldest entry and new entries are linked right after it, so walking previous from lruHead
    /// goes from oldest to newest.
    /// </summary>
    private readonly int[] previous, next;

    private readonly int leafOffset;

    /// <summary>
    /// Heap-ordered tree of free counts: node i has children 2i + 1 and 2i + 2, slot s is leaf
    /// leafOffset + s holding 1 when free, and freeCounts[0] counts all free slots.
    /// </summary>
    private readonly int[] freeCounts;





    /// <summary>
    /// Gets the number of slots.
    /// </summary>
    public int SlotCount => slotCount;



    /// <summary>
    /// Gets the number of free slots.
    /// </summary>
    public int RootCount => freeCounts[0];



    /// <summary>
    /// Gets the amount of memory, in bytes, stored in the container.
    /// </summary>
    public long ByteSize => ArrayUtil.SizeOf(previous) + ArrayUtil.SizeOf(next);



    /// <summary>
    /// Removes slot from the LRU list and returns it to the free tree. Slots not in the list are
    /// ignored.
    /// </summary>
    public void Touch(int slot)
    {
        if (previous[slot] < 0) { return; }
        Unlink(slot); MarkFree(slot);
    }

    /// <summary>
    /// Adds slot as the newest entry; when the list grows past lruLimit, the oldest entries are freed.
    /// </summary>
    public void InsertAndTrim(int slot)
    {
        Link(slot);
        // Evicted entries go back to the free tree, which keeps the list at or below lruLimit.
        while (lruCount > lruLimit) { MarkFree(PopOldest()); }
    }

    /// <summary>
    /// Maps identity to one of bucketCount ranges of slots and claims the free slot nearest that
    /// range's centre. With none free it takes the oldest LRU entry, whose leaf is already 0, and
    /// it returns -1 when that list is empty too.
    /// </summary>
    public int Acquire(long identity)
    {
        int origin;

        if ((origin = HashCodeCombiner.CombineLong(identity, 0) % bucketCount) < 0) { origin += bucketCount; }

        // Finds the centre of bucket origin: with 1024 slots in 16 buckets, bucket 3 spans
        // 192..255 and (7 * 1024 / 16) >> 1 gives 224.
        int p2 = (int)((((origin * 2L) + 1L) * slotCount / bucketCount) >> 1);
        int result = ClaimNear(p2);

        if (result < 0)
        {
            if (lruHead < 0) { return -1; }
            result = PopOldest();
        }

        return result;
    }

    public void Release(int slot)
    {
        // A free slot is marked used, and any other slot is taken out of the LRU list.
        if (freeCounts[leafOffset + slot] > 0) { MarkUsed(slot); return; }
        Unlink(slot);
    }

    private void Link(int p)
    {
        if (lruHead >= 0)
        {
            int q = next[lruHead];
            next[p] = q;
            previous[p] = lruHead;
            previous[q] = p; next[lruHead] = p;
        }

        else { lruHead = p; next[p] = p; previous[p] = p; }
        lruCount++;
    }

    private void Unlink(int p)
    {
        if (--lruCount > 0)
        {
            int q = next[p], r = previous[p];
            next[r] = q; previous[q] = r;
            if (lruHead == p) { lruHead = r; }
        }
        else { lruHead = -1; }
        next[p] = -1; previous[p] = -1;
    }

    private int PopOldest()
    {
        int result;

        switch (lruCount)
        {
        case 0: return -1;
        case 1: result = lruHead; lruCount = default; lruHead = -1; break;
        default:
            result = lruHead; lruCount--; int q = next[lruHead], r = previous[lruHead];
            next[r] = q; previous[q] = r; lruHead = r; break;
        }

        next[result] = -1; previous[result] = -1;

        return result;
    }

    /// <summary>
    /// Tries origin, then its sibling leaf, then climbs toward the root. At each level it searches
    /// the sibling subtree on the left for its last free slot and the one on the right for its
    /// first, until both sides have a candidate. The nearer candidate wins, ties go left, the
    /// winner is marked used, and -1 means no slot is free.
    /// </summary>
    private int ClaimNear(int origin)
    {
        int index = leafOffset + origin, result;

        if (freeCounts[index] > 0) { result = origin; }
        else if (freeCounts[(index - 1 ^ 1) + 1] > 0) { result = origin ^ 1; }

        else
        {
            int a, b; a = b = -1;

            while ((index = (index - 1) >> 1) > 0)
            {
                if ((index & 1) == 0) { if (a < 0) { a = FindLast(index - 1); } }
                else if (b < 0) { b = FindFirst(index + 1); }

                if (a >= 0 && b >= 0) { break; }
            }

            if (a < 0) { result = b; }
            else if (b < 0) { result = a; }
            else { result = origin - a <= b - origin ? a : b; }
        }

        if (result >= 0) { MarkUsed(result); }

        return result;
    }

    /// <summary>
    /// Descends the right child first, so it returns the highest free slot under index, or -1 when
    /// that count is 0. FindFirst mirrors it for the lowest slot.
    /// </summary>
    private int FindLast(int index)
    {
        if (freeCounts[index] == 0) { return -1; }

        if (index < leafOffset)
        {
            index = (index << 1) + 2; int result;
            if ((result = FindLast(index)) >= 0) { return result; }
            return FindLast(index - 1);
        }

        else { return index - leafOffset; }
    }

    private int FindFirst(int index)
    {
        if (freeCounts[index] == 0) { return -1; }

        if (index < leafOffset)
        {
            index = (index << 1) + 1; int result;
            if ((result = FindFirst(index)) >= 0) { return result; }
            return FindFirst(index + 1);
        }

        else { return index - leafOffset; }
    }

    /// <summary>
    /// Adds one to the leaf and to every ancestor up to the root, and MarkUsed subtracts one along
    /// the same path.
    /// </summary>
    private void MarkFree(int origin)
    {
        int index = leafOffset + origin;

        while (true)
        {
            freeCounts[index]++;
            if (index == 0) { break; }
            index = (index - 1) >> 1;
        }
    }

    private void MarkUsed(int origin)
    {
        int index = leafOffset + origin;

        while (true)
        {
            freeCounts[index]--;
            if (index == 0) { break; }
            index = (index - 1) >> 1;
        }
    }
}
