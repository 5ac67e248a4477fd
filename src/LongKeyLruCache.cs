internal sealed partial class LongKeyLruCache : ISink<long>
{
    /// <summary> There are mEntityCount entries in the cache memory </summary>
    private readonly int mEntityCount;

    /// <summary> To indicate when data is suppose to be null </summary>
    private readonly long mNullValue;

    /// <summary> Use the first level hash to find the item and build chain </summary>
    private readonly int[] mHashTable;

    /// <summary> Identifies the least recently used entry, where the LRU chain starts </summary>
    private int mFirstLru;

    /// <summary> Mask that maps a hash code to a bucket of the hash table </summary>
    private readonly int mHashMask;

    /// <summary> Next entry in the LRU chain </summary>
    private readonly int[] mNextIndex;

    /// <summary> Previous entry in the LRU chain </summary>
    private readonly int[] mPreviousIndex;

    /// <summary> Next entry in the same hash bucket </summary>
    private readonly int[] mHashLinkIndex;

    /// <summary> The caches entities </summary>
    private readonly long[] mEntities;

    public int Capacity3
    {
        get { return mEntityCount; }
    }

    public long EmptyKey
    {
        get { return mNullValue; }
    }

    /// <summary>
    /// Walks the ring from the least recently used slot and returns the first slot whose key isn't
    /// mNullValue, or -1 when a full lap finds only empty slots.
    /// </summary>
    public int FirstOccupied
    {
        get
        {
            int index = mFirstLru;

            do
            {
                if (mEntities[index] != mNullValue)
                {
                    return index;
                }

                index = mNextIndex[index];
            } while (index != mFirstLru);

            return -1;
        }
    }

    /// <summary>
    /// Every slot starts empty and linked into one ring in index order, with mFirstLru at 0; e.g.
    /// capacity 3 gives next 0→1→2→0 and previous of 0 = 2, so slot 0 is reused first.
    /// </summary>
    public LongKeyLruCache(int capacity, long nullValue)
    {
        mEntityCount = capacity;

        mNullValue = nullValue;

        // Bucket count comes from 1.5 times capacity through MathUtil.NextPowerOfTwo, e.g.
        // capacity 4 gives 6; mHashMask = Length - 1 keeps the low bits of a hash as the bucket.
        mHashTable = new int[MathUtil.NextPowerOfTwo(capacity * 3 / 2)];
        mHashMask = mHashTable.Length - 1;

        for (int bucket = 0; bucket < mHashTable.Length; ++bucket)
        {
            mHashTable[bucket] = -1;
        }

        mEntities = new long[capacity];
        mNextIndex = new int[capacity];
        mPreviousIndex = new int[capacity];
        mHashLinkIndex = new int[capacity];

        for (int index = 0; index < capacity; ++index)
        {
            mPreviousIndex[index] = (index + capacity - 1) % capacity;
            mNextIndex[index] = (index + 1) % capacity;
            mHashLinkIndex[index] = -1;
            mEntities[index] = nullValue;
        }
    }

    /// <summary>
    /// Goes by array index, so ring relinking inside Remove skips no slot; empty slots hold
    /// mNullValue, which RemoveFromHash rejects, so they are left as they are.
    /// </summary>
    public void ReleaseAll()
    {
        for (int index = 0; index < mEntityCount; index++)
        {
            RemoveAt(index);
        }
    }

    /// <summary>
    /// Unhooks the key, marks its slot empty and makes that slot the head of the ring so the next
    /// miss reuses it first; an absent key or mNullValue changes nothing.
    /// </summary>
    public void Remove(long key)
    {
        var position = RemoveFromHash(key);
        if (position == -1)
        {
            return;
        }

        mEntities[position] = mNullValue;

        if (position == mFirstLru)
        {
            return;
        }

        // Make the freed entry the first one to be reused
        int next = mNextIndex[position];
        // A tail slot's next is already the head, so assigning mFirstLru alone makes it the head;
        // any other slot is first unlinked and spliced in just before the head.
        if (next != mFirstLru)
        {
            int previous = mPreviousIndex[position];
            mPreviousIndex[next] = previous;
            mNextIndex[previous] = next;

            int last = mPreviousIndex[mFirstLru];
            mPreviousIndex[position] = last;
            mNextIndex[last] = position;
            mNextIndex[position] = mFirstLru;
            mPreviousIndex[mFirstLru] = position;
        }

        mFirstLru = position;
    }

    public void RemoveAt(int index)
    {
        long key = mEntities[index];
        
        Remove(key);

        return;
    }

    /// <summary>
    /// A hit marks the slot most recently used and returns its index; a miss takes over the head
    /// slot and returns -1 - index, e.g. slot 5 gives -6, which callers turn back into the slot as
    /// -1 - result.
    /// </summary>
    public int Fetch(long key)
    {
        int bucket = GetHash(key);
        int index = mHashTable[bucket];

        while (index >= 0)
        {
            if (mEntities[index] == key)
            {
                MakeLruEntry(index);
                return index;
            }

            index = mHashLinkIndex[index];
        }

        // Advancing mFirstLru turns the old head into the tail, so the reused slot becomes most
        // recently used without relinking.
        index = mFirstLru;

        mFirstLru = mNextIndex[index];

        // Evict the key and insert this one instead
        var evict = mEntities[index];

        // An empty slot's mNullValue is skipped by RemoveFromHash; AddToHash rereads
        // mHashTable[bucket], so a chain head changed by this removal is still seen.
        RemoveFromHash(evict);

        AddToHash(key, index, bucket);

        return (-1 - index);
    }

    public long KeyAt(int index)
    {
        return mEntities[index];
    }

    public int IndexOf(long key, bool makeLru = false)
    {
        int index = mHashTable[GetHash(key)];
        while (index >= 0)
        {
            if (mEntities[index] == key)
            {
                if (makeLru)
                {
                    MakeLruEntry(index);
                }

                return index;
            }

            index = mHashLinkIndex[index];
        }

        return -1;
    }

    public void Touch(int index)
    {
        MakeLruEntry(index);
    }

    /// <summary>
    /// Mixes all 64 key bits, keeps the low 32 and masks them to a bucket. The masks after the
    /// first two right shifts clear the sign copies that &gt;&gt; brings in on a long.
    /// </summary>
    private int GetHash(long key)
    {
        key = ~key + (key << 18);
        key ^= (key >> 31) & 0x1FFFFFFFFL;
        key *= 21L;
        key ^= (key >> 11) & 0x1FFFFFFFFFFFFFL;
        key += key << 6;
        key ^= (key >> 22) & 0x3FFFFFFFL;
        return (int)key & mHashMask;
    }

    /// <summary>
    /// Appends the slot to the end of the bucket chain and stores the key there; if the key is
    /// already chained it returns without writing. Fetch calls it only after a failed lookup.
    /// </summary>
    private void AddToHash(long key, int index, int bucket)
    {
        int current = mHashTable[bucket];
        if (current == -1)
        {
            mHashTable[bucket] = index;
            mEntities[index] = key;
            mHashLinkIndex[index] = -1;
            return;
        }

        while (true)
        {
            if (mEntities[current] == key)
            {
                return;
            }

            int link = mHashLinkIndex[current];
            if (link == -1)
            {
                mHashLinkIndex[current] = index;
                mEntities[index] = key;
                mHashLinkIndex[index] = -1;
                return;
            }

            current = link;
        }
    }

    /// <summary>
    /// Splices the key's slot out of its chain, joining its predecessor or the bucket to its
    /// successor, and returns the slot index, leaving mEntities to the caller; -1 for mNullValue or
    /// an absent key.
    /// </summary>
    private int RemoveFromHash(long key)
    {
        if (key == mNullValue)
        {
            return -1;
        }

        int bucket = GetHash(key);
        int previous = -1;
        int index = mHashTable[bucket];
        while (index >= 0)
        {
            if (mEntities[index] == key)
            {
                if (previous >= 0)
                {
                    mHashLinkIndex[previous] = mHashLinkIndex[index];
                }
                else
                {
                    mHashTable[bucket] = mHashLinkIndex[index];
                }

                return index;
            }

            previous = index;
            index = mHashLinkIndex[index];
        }

        return -1;
    }

    /// <summary>
    /// Moves a slot just before mFirstLru, the most recently used end; a slot whose next is the
    /// head is already there, and the head itself becomes the tail by advancing mFirstLru.
    /// </summary>
    private void MakeLruEntry(int entryIndex)
    {
        if (entryIndex != mFirstLru)
        {
            int next = mNextIndex[entryIndex];
            if (next != mFirstLru)
            {
                int previous = mPreviousIndex[entryIndex];
                mPreviousIndex[next] = previous;
                mNextIndex[previous] = next;

                int last = mPreviousIndex[mFirstLru];
                mPreviousIndex[entryIndex] = last;
                mNextIndex[last] = entryIndex;
                mNextIndex[entryIndex] = mFirstLru;
                mPreviousIndex[mFirstLru] = entryIndex;
            }
        } 
        else
        {
            mFirstLru = mNextIndex[mFirstLru];
        }
    }
}
