internal sealed partial class LruCache<TData> : IIndexedSink<TData>, ISink<TData>
{
    /// <summary>
    /// Ends each bucket chain in mHashTable and mHashLinkIndex; chain walks test for this exact
    /// value.
    /// </summary>
    private const int EndOfChainMarker = -1;

    private const int InvalidIndex = -1;

    /// <summary> Identifies the least recently used entry, where the LRU chain starts </summary>
    private int mFirstLru;

    /// <summary> There are mEntityCount entries in the cache memory </summary>
    private readonly int mEntityCount;

    /// <summary> To indicate when data is suppose to be null </summary>
    private readonly TData mNullValue;

    /// <summary> Is told about moved entries and decides which entries may be evicted </summary>
    private readonly ISlot<TData> mIsLockedCallback;

    /// <summary> Determines when two pieces of data are the same </summary>
    private readonly Equality<TData> mSamePredicate;

    /// <summary> To generate a hashed key for a given bit of data </summary>
    private readonly Selector<TData> mHashing;

    /// <summary> Use the first level hash to find the item and build chain </summary>
    private readonly int[] mHashTable;

    /// <summary> Mask that maps a hash code to a bucket of the hash table </summary>
    private readonly int mHashMask;

    /// <summary> Next entry in the LRU chain, or a negative lock count for a locked entry </summary>
    private readonly int[] mNextIndex;

    /// <summary> Previous entry in the LRU chain </summary>
    private readonly int[] mPreviousIndex;

    /// <summary> Next entry in the same hash bucket </summary>
    private readonly int[] mHashLinkIndex;

    /// <summary> The caches entities </summary>
    private readonly TData[] mEntities;

    /// <summary> Marks entries as being pinned in place </summary>
    private bool[] mLocked;

    public int Capacity2
    {
        get { return mEntityCount; }
    }

    public TData EmptyValue
    {
        get { return mNullValue; }
    }

    /// <summary>
    /// First slot in LRU order that holds data and that the callback, when present, accepts through
    /// ShouldKeep(index, false); detached slots are not in the ring and are never offered. Returns
    /// -1 when the ring is empty or no slot qualifies. Unlike Fetch, empty slots are skipped rather
    /// than chosen.
    /// </summary>
    public int EvictionCandidate
    {
        get
        {
            int index = mFirstLru;
            if (index < 0)
            {
                return -1;
            }

            do
            {
                if (!mSamePredicate(mEntities[index], mNullValue))
                {
                    if (mIsLockedCallback == null || mIsLockedCallback.ShouldKeep(index, false))
                    {
                        return index;
                    }
                }

                index = mNextIndex[index];
            } while (index != mFirstLru);

            return -1;
        }
    }

    /// <summary>
    /// Null delegates fall back to the ArrayMath defaults; without an ISlot callback the locking,
    /// pinning and notification paths are skipped. Slots start holding nullValue, linked in index
    /// order into one ring with mFirstLru at 0.
    /// </summary>
    public LruCache(int capacity, ISlot<TData> delegates = null, TData nullValue = default(TData),
        Equality<TData> predicateDelegate = null, Selector<TData> hashingDelegate = null)
    {
        mEntityCount = capacity;

        mNullValue = nullValue;
        mIsLockedCallback = delegates;

        mSamePredicate = predicateDelegate ?? new Equality<TData>(ArrayMath<TData>.SamePredDefault);
        mHashing = hashingDelegate ?? new Selector<TData>(ArrayMath<TData>.HashingDefault);

        mHashTable = new int[MathUtil.NextPowerOfTwo(capacity * 3 / 2)];
        mHashMask = mHashTable.Length - 1;

        for (int bucket = 0; bucket < mHashTable.Length; ++bucket)
        {
            mHashTable[bucket] = EndOfChainMarker;
        }

        mEntities = new TData[capacity];
        mNextIndex = new int[capacity];
        mPreviousIndex = new int[capacity];
        mHashLinkIndex = new int[capacity];

        for (int index = 0; index < capacity; ++index)
        {
            mPreviousIndex[index] = (index + capacity - 1) % capacity;
            mNextIndex[index] = (index + 1) % capacity;
            mHashLinkIndex[index] = EndOfChainMarker;
            mEntities[index] = nullValue;
        }
    }

    public void ReleaseAll()
    {
        for (int index = 0; index < mEntityCount; index++)
        {
            RemoveAt(index);
        }
    }

    /// <summary>
    /// Clears the key's slot and makes it the head of the ring so it is reused first; an absent key
    /// or the empty value changes nothing.
    /// </summary>
    public void Remove(TData key)
    {
        var entryIndex = RemoveFromHash(key);

        if (entryIndex == InvalidIndex)
        {
            return;
        }

        mEntities[entryIndex] = mNullValue;
        
        // The slot is detached and reattached around OnMoved, which gets old state 0 when pinned
        // or 1 otherwise, the old key, and new state -1 with the empty value. The reattach
        // restores the ring link only when no other lock is held, and MakeFirstLru below skips a
        // slot still detached.
        if (mIsLockedCallback != null)
        {
            RemoveLruEntry(entryIndex);

            mIsLockedCallback.OnMoved(entryIndex, !IsPinned(entryIndex) ? 1 : 0, key, -1, mNullValue);

            MoveFreeEntryToLru(entryIndex);

            if (null != mLocked)
            {
                mLocked[entryIndex] = false;
            }
        }

        MakeFirstLru(entryIndex);

        return;
    }

    public void RemoveAt(int entryIndex)
    {
        TData value = mEntities[entryIndex];

        Remove(value);

        return;
    }

    /// <summary>
    /// Uses the default mode without keeping a lock. int.MinValue means every slot is detached; the
    /// failure is reported and 0 is returned.
    /// </summary>
    public int Fetch(TData key)
    {
        int result = Fetch(key, default(WriteMode2), false);
        if (result == int.MinValue)
        {
            TinmanException.Report("LruCache.Fetch", "all cache pages are locked");
            return 0;
        }

        return result;
    }

    /// <summary>
    /// Returns the slot index on a hit, -1 - index on a miss (slot 3 gives -4), or int.MinValue
    /// when the ring is empty. The slot is detached meanwhile and, unless keepLocked is set,
    /// reattached at the most recently used end; with keepLocked it stays detached with one more
    /// lock that Unlock must undo.
    /// </summary>
    public int Fetch(TData key, WriteMode2 readMode, bool keepLocked)
    {
        // Pinning needs both MayLock and a callback.
        bool mayLock = (readMode == WriteMode2.MayLock && mIsLockedCallback != null);

        int entryIndex = FindData(key);
        if (entryIndex == InvalidIndex)
        {
            if (mFirstLru < 0)
            {
                // all cache pages are locked, nothing can be evicted
                return int.MinValue;
            }

            entryIndex = mFirstLru;

            // Instead of always evicting the least recently used entry, we iterate
            // the entries to find an empty one or one the callback lets go of.
            if (mIsLockedCallback != null)
            {
                // Takes the first slot from the head that is empty or for which
                // ShouldKeep(entryIndex, mayLock) returns true; if the lap finds none, entryIndex
                // is back at mFirstLru and the head is used.
                do
                {
                    if (mSamePredicate(mEntities[entryIndex], mNullValue)
                        || mIsLockedCallback.ShouldKeep(entryIndex, mayLock))
                    {
                        break;
                    }

                    entryIndex = mNextIndex[entryIndex];

                } while (entryIndex != mFirstLru);
            }

            // Evict the data from its bucket and add the new data instead.
            RemoveLruEntry(entryIndex);

            var currentData = mEntities[entryIndex];

            // Gives the slot index if the old data was chained, or -1 if the slot was empty; only
            // its sign is used below.
            var oldBucket = RemoveFromHash(currentData);

            AddToHash(key, entryIndex);

            // Read before the pin flag is overwritten; mLocked is allocated on the first MayLock
            // request.
            bool oldLocked = (mLocked != null && mLocked[entryIndex]);
            if (mayLock && mLocked == null)
            {
                mLocked = new bool[mEntityCount];
            }

            if (mLocked != null)
            {
                mLocked[entryIndex] = mayLock;
            }

            if (mIsLockedCallback != null)
            {
                // States are -1 for none (empty old slot, or MustLock for the new key), 0 for
                // pinned and 1 for unpinned. E.g. an empty slot filled with MayLock gives
                // OnMoved(index, -1, old, 0, key); an empty slot filled with MustLock gives -1 and
                // -1, and no call is made.
                int oldState = (oldBucket >= 0) ? (oldLocked ? 0 : 1) : -1;
                int newState = (mayLock) ? 0 : (readMode == WriteMode2.MustLock) ? -1 : 1;

                if (oldState >= 0 || newState >= 0)
                {
                    mIsLockedCallback.OnMoved(entryIndex, oldState, currentData, newState, key);
                }
            }

            if (!keepLocked)
            {
                MoveFreeEntryToLru(entryIndex);
            }

            return (-1 - entryIndex);
        }
        else
        {
            // A hit is detached here so the reattach below moves it to the most recently used end,
            // or keeps it locked.
            RemoveLruEntry(entryIndex);
        }

        // A hit without MayLock ends a pin; the callback hears it as old state -1 and new state 2.
        if (!mayLock && mLocked != null && mLocked[entryIndex])
        {
            mLocked[entryIndex] = false;
            
            if (mIsLockedCallback != null)
            {
                mIsLockedCallback.OnMoved(entryIndex, -1, mNullValue, 2, key);
            }
        }

        if (!keepLocked)
        {
            MoveFreeEntryToLru(entryIndex);
        }

        return entryIndex;
    }

    public TData KeyAt(int entryIndex)
    {
        return mEntities[entryIndex];
    }

    public int IndexOf(TData key, bool makeLru = false)
    {
        int entryIndex = FindData(key);
        if (makeLru && entryIndex >= 0)
        {
            MakeLruEntry(entryIndex);
        }

        return entryIndex;
    }

    public bool IsDetached(int entryIndex)
    {
        return (mNextIndex[entryIndex] < 0);
    }

    public bool IsPinned(int entryIndex)
    {
        return (mLocked != null && mLocked[entryIndex]);
    }

    /// <summary>
    /// Counted: each Lock needs its own Unlock. E.g. two Locks take mNextIndex from its ring link
    /// to -1 then -2; the first Unlock gives -1 and keeps the slot detached, the second reaches 0
    /// and reinserts it at the most recently used end.
    /// </summary>
    public void Lock(int entryIndex)
    {
        RemoveLruEntry(entryIndex);
    }

    public void Unlock(int entryIndex)
    {
        MoveFreeEntryToLru(entryIndex);
    }

    public void Touch(int entryIndex)
    {
        MakeLruEntry(entryIndex);
    }

    private int GetHash(TData key)
    {
        return HashCodeCombiner.MixInt(mHashing(key), 0);
    }

    private int FindData(TData key)
    {
        int index = mHashTable[GetHash(key) & mHashMask];
        while (index != EndOfChainMarker)
        {
            if (mSamePredicate(mEntities[index], key))
            {
                return index;
            }

            index = mHashLinkIndex[index];
        }

        return InvalidIndex;
    }

    private void AddToHash(TData key, int entryIndex)
    {
        int bucket = GetHash(key) & mHashMask;
        int index = mHashTable[bucket];
        if (index == EndOfChainMarker)
        {
            mHashTable[bucket] = entryIndex;
            mEntities[entryIndex] = key;
            mHashLinkIndex[entryIndex] = EndOfChainMarker;
            return;
        }

        while (true)
        {
            if (mSamePredicate(mEntities[index], key))
            {
                return;
            }

            int link = mHashLinkIndex[index];
            if (link == EndOfChainMarker)
            {
                mHashLinkIndex[index] = entryIndex;
                mEntities[entryIndex] = key;
                mHashLinkIndex[entryIndex] = EndOfChainMarker;
                return;
            }

            index = link;
        }
    }

    /// <summary>
    /// Splices the key's slot out of its chain and returns the index, leaving mEntities to the
    /// caller; gives -1 for the empty value or an absent key.
    /// </summary>
    private int RemoveFromHash(TData key)
    {
        if (mSamePredicate(key, mNullValue))
        {
            return InvalidIndex;
        }

        int bucket = GetHash(key) & mHashMask;
        int previous = -1;
        int index = mHashTable[bucket];
        while (index != EndOfChainMarker)
        {
            if (mSamePredicate(mEntities[index], key))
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

        return InvalidIndex;
    }

    /// <summary>
    /// Takes a slot out of the ring with a lock count of 1. When it was the only ring member the
    /// ring becomes empty with mFirstLru = -1; when it was the head, the head moves to its next.
    /// </summary>
    private void RemoveLruEntry(int entryIndex)
    {
        int next = mNextIndex[entryIndex];
        if (next < 0)
        {
            // Already locked, count one more lock
            mNextIndex[entryIndex]--;
            return;
        }

        mNextIndex[entryIndex] = -1;
        if (next == entryIndex)
        {
            mFirstLru = -1;
            return;
        }

        if (mFirstLru == entryIndex)
        {
            mFirstLru = next;
        }

        int previous = mPreviousIndex[entryIndex];
        mPreviousIndex[next] = previous;
        mNextIndex[previous] = next;
    }

    /// <summary>
    /// Puts the slot at the head of the ring so it is reused first; the relinking matches
    /// MakeLruEntry, but mFirstLru then points at the slot. A detached slot is left out of the
    /// ring.
    /// </summary>
    private void MakeFirstLru(int entryIndex)
    {
        if (entryIndex == mFirstLru)
        {
            return;
        }

        int next = mNextIndex[entryIndex];
        if (next < 0)
        {
            return;
        }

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

        mFirstLru = entryIndex;
    }

    /// <summary>
    /// Marks a slot most recently used by moving it just before mFirstLru; the head itself becomes
    /// the tail by advancing mFirstLru. Detached slots are ignored, and the mFirstLru &gt;= 0 test
    /// keeps an empty ring from being indexed.
    /// </summary>
    private void MakeLruEntry(int entryIndex)
    {
        if (entryIndex != mFirstLru)
        {
            int next = mNextIndex[entryIndex];
            if (next < 0)
            {
                return;
            }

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
        else if (mFirstLru >= 0)
        {
            mFirstLru = mNextIndex[mFirstLru];
        }
    }

    /// <summary>
    /// Removes one lock from a detached slot; when the count reaches 0 the slot rejoins the ring at
    /// the most recently used end, or forms the whole ring if it was empty. A slot already in the
    /// ring is left unchanged.
    /// </summary>
    private void MoveFreeEntryToLru(int entryIndex)
    {
        if (mNextIndex[entryIndex] < 0)
        {
            int lockCount = ++mNextIndex[entryIndex];
            if (lockCount < 0)
            {
                return;
            }

            if (mFirstLru < 0)
            {
                mPreviousIndex[entryIndex] = entryIndex;
                mNextIndex[entryIndex] = entryIndex;
                mFirstLru = entryIndex;
                return;
            }

            int last = mPreviousIndex[mFirstLru];
            mPreviousIndex[entryIndex] = last;
            mNextIndex[last] = entryIndex;
            mNextIndex[entryIndex] = mFirstLru;
            mPreviousIndex[mFirstLru] = entryIndex;
        }
    }
}
