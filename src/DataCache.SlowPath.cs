using System;

/// <summary>
/// Class <c>DataCache</c> extends <c>DisposableBase</c> to
/// implement a multi-thread-safe cache of pages that are read from
/// and written back to registered data sources.
/// </summary>
internal abstract partial class DataCache :
DisposableBase,
ISlot<long>,
IPagedStorage,
CacheObject {
    /// <summary>
    /// The log channel of this class.
    /// </summary>
    public static readonly LogChannel Log =
    LogFactory.GetLog(
    "Tinman.Core.Caching.DataCache");

    /// <summary>
    /// Number of cache slots. Every per-slot array below is sized to it and indexed by cache slot.
    /// </summary>
    protected readonly int capacity;
    private int _cutoff;
    private LruCache<long> _index;
    private bool[] _local;
    private ConfigHashMap<int, ErrorInfo> _errors;
    /// <summary>
    /// Per-slot flag bits: 1 and 2 mark a page being read in, 4 a write-back in progress, 8 a
    /// request for exclusive access. Zero means the slot is idle.
    /// </summary>
    private sbyte[] _lock_state;
    private long _memory;
    [Borrowed]
    internal ThreadLock cacheLock;
    /// <summary>
    /// Counts the registered sources so that UnregisterSource can report whether any remain.
    /// </summary>
    private int _source_count;
    private IBitWriter[] _source_param;
    /// <summary>
    /// Keys whose write-back runs outside the lock. Callers must wait until a key leaves this set
    /// before touching that page.
    /// </summary>
    private KeyBuffer<long> _source_sync;
    private int[] _memory_cost;
    /// <summary>
    /// Running sum of _memory_cost, updated only by SetPageCost, so the budget check never has to
    /// scan the slots.
    /// </summary>
    private long _memory_subtotal;

    /// <summary>
    /// Configures the maximum total cost of cached pages which
    /// this cache will aim to stay under.
    /// </summary>
    public long MemoryLimit
    {
        set
        {
            // This equality test runs before the lock is taken, so a repeated set of the same
            // limit costs nothing.
            if (this._memory == value)
                return;
            this.EnterLock();
            try {
                this._memory = value;
                this.TrimToLimit();
            } finally {
                this.ExitLock();
            }
        }
    }

    /// <summary>
    /// The argument false is passed on to DisposableBase unchanged.
    /// </summary>
    protected DataCache(int capacity) : base(false) {
        this.capacity = capacity;
        _index = new LruCache<long>(capacity, this, -1L,
        ArrayUtil.LongEquals, ArrayUtil.LongHash);
        // 1024 entries match the 10-bit source ID in a key. Entry 0 is never handed out by
        // RegisterSource.
        _source_param = new IBitWriter[1024];
        _memory_cost = new int[capacity];
        _lock_state = new sbyte[capacity];
        _local = new bool[capacity];
        _source_sync = new KeyBuffer<long>(ArrayUtil.LongHash,
        ArrayUtil.LongEquals, 12);
        cacheLock = new ThreadLock();
    }

    /// <summary>
    /// Encodes the inputs into a single value (Int64)
    /// by placing the source ID into the top
    /// 10-bits, leaving the lower 54 bits for the page offset.
    /// </summary>
    [HotPath]
    public static long MakeKey(int source_id, long offset)
    {
        // The offset is masked to 54 bits (2^54 - 1), so larger offsets lose their high bits. For
        // example, MakeKey(3, 5) is 3 << 54 | 5.
        return (((long)source_id) << 54) | (offset & 18014398509481983);
    }

    /// <summary>
    /// Extracts the source ID from a cache key.
    /// </summary>
    [HotPath]
    public static int GetSourceId(long value) {
        // The mask undoes sign extension. Source IDs of 512 and above set the top bit and make the
        // key negative, and the arithmetic shift would otherwise carry that sign into the result.
        return unchecked((int)(value >> 54)) & 1023;
    }

    /// <summary>
    /// Extracts the page offset from a cache key.
    /// </summary>
    [HotPath]
    public static long GetOffset(long value) {
        return value & 18014398509481983;
    }

    /// <summary>
    /// Acquires the cache slot that holds the given page of a data
    /// source, waiting while the page is under I/O.
    /// </summary>
    [MemberTag]
    public int AcquirePage(int data_source_tag, long offset,
    WriteMode2 mode = WriteMode2.Read) {
        long key = MakeKey(data_source_tag, offset);

        // A write-back of this same key may be running outside the lock, so the page must not be
        // fetched until it finishes.
        while (_source_sync.Contains(key)) {
            cacheLock.Wait(50);
        }
        int index;
        // A negative index denotes a newly assigned slot
        if ((index = _index.Fetch(key, mode, true)) < 0) {
            // Decodes the new slot: -1 gives slot 0 and -6 gives slot 5.
            index = -1 - index;

            // A page that is being created has nothing to load, so the slot starts clean and
            // unlocked.
            if (mode == WriteMode2.Create) {
                _local[index] = false;
                _lock_state[index] = 0;
            }
        } else {
            // A write waits on every flag except 8, which is ~8 = -9. A read waits on any flag,
            // -1.
            int need = mode == WriteMode2.Write ? (-1 - 8) : -1;
            // N.B. This will also pend on exclusive operations
            while ((_lock_state[index] & need) != 0) {
                cacheLock.Wait(50);
            }
        }
        // Trimming runs before the slot is unlocked, so the slot just returned is still locked and
        // cannot be picked for eviction.
        TrimToLimit();

        _index.Unlock(index);
        // An I/O failure recorded for this source during the fetch surfaces here, after the slot
        // is already assigned.
        ThrowOnError(data_source_tag);
        return index;
    }

    public void EnterLock()
    {
        cacheLock.EnterLock();
        // Tracks lock depth. ExitLock must mirror it exactly.
        this._cutoff++;
    }

    public bool ShouldKeep(
    int cache_slot, bool has_commit_privilege)
    {
        // A page is kept if the caller holds commit privilege, if the limit is zero or negative
        // (no budget), if the cache is within budget, or if the page still has a cost.
        return has_commit_privilege ||
        this._memory <= 0 ||
        this._memory_subtotal <= this._memory ||
        this._memory_cost[cache_slot] > 0;
    }

    /// <summary>
    /// Writes back the page leaving the slot and reads the page
    /// entering it.
    ///
    /// N.B. The I/O executes outside of the critical section.
    /// </summary>
    public void OnMoved(int cache_slot, int state, long key,
    int new_state, long new_key) {
        // A negative state means the slot held no page, so there is nothing to detach or write
        // back.
        if (state >= 0) {
            int cache_file;
            IBitWriter cache_database = _source_param[cache_file = GetSourceId(key)];
            // States 0 and 1 are attached to their source and must be detached first. The flag
            // tells the source whether the slot is left empty.
            if (state < 2)
            {
               cache_database.DetachPage(cache_slot, new_state < 0);
            }

            // A set _local flag marks a changed page that must be written back before the slot is
            // reused.
            if (_local[cache_slot]) {
               _local[cache_slot] = false;
                // Flag 4 plus the key in _source_sync block other threads from this page while the
                // lock is released for the write.
                _lock_state[cache_slot] |= 4;
                _source_sync.Add(key);
                // The lock is dropped so the write does not stall other cache users. The finally
                // block guarantees it is re-entered even if the write throws.
                cacheLock.ExitLock();
                ErrorInfo to_load;
                try {
                    CacheIoRequest frame = new CacheIoRequest(cache_database,
                        GetSourceId(key), GetOffset(key), cache_slot, state);
                    to_load = frame.BeginWrite();
                } finally {
                    cacheLock.EnterLock();
                }
                _source_sync.Remove(key);
                // Clears flag 4 (-5 is ~4). The error from the write is only recorded here; it is
                // thrown later by ThrowOnError for that source.
                _lock_state[cache_slot] &= -5;
                RecordError(cache_file, to_load);
            }
            // Let's take caching advice from the data source
            if (state < 2) {
                bool data_held;
                if (new_state >= 0) {
                    int tied_source = GetSourceId(new_key);
                    // The source of the incoming page decides whether the slot's data can be
                    // reused. The second argument says whether that source is the same as the
                    // outgoing one.
                    data_held = _source_param[tied_source].CanReleasePage(
                    cache_slot, tied_source == cache_file);
                    SetPageCost(cache_slot, ComputePageCost(cache_slot));
                } else {
                    data_held = false;
                }

                if (!data_held)
                {
                   OnPageEvicted(cache_slot);
                    SetPageCost(cache_slot, 0);
                }
            }
        }
        if (new_state >= 0) { // If a page enters the slot
            sbyte state2;
            if (new_state < 2) {
                // -2 is ~1. After the read, the mask clears only the read flag.
                state2 = -2;
                _lock_state[cache_slot] |= 1;
            } else {
                // -11 is ~(8 | 2). After the read, the mask clears both the exclusivity request
                // and the exclusive-load flag.
                state2 = -9 - 2;
                // Request exclusivity by closing it to readers
                _lock_state[cache_slot] |= 8;
                // Waits until every other holder has drained and only the request flag remains.
                while (_lock_state[cache_slot] != 8) {
                    cacheLock.Wait(50);
                }
                _lock_state[cache_slot] |= 2;
            }
            int tied_file = GetSourceId(new_key);
            // The read also runs outside the lock, and the finally block re-enters it. While the
            // read runs, flags 1 or 2 keep other callers of AcquirePage waiting.
            cacheLock.ExitLock();
            ErrorInfo result_0;
            try {
                long tied_offset = GetOffset(new_key);
                CacheIoRequest frame = new CacheIoRequest(
                _source_param[tied_file], tied_file,
                tied_offset, cache_slot, new_state);
                result_0 = frame.BeginRead();
            } finally {
                cacheLock.EnterLock();
            }
            _lock_state[cache_slot] &= state2;
            // A failed read leaves no valid data, so the slot is treated as evicted. The error is
            // still recorded for the caller.
            if (result_0 != null) {
                OnPageEvicted(cache_slot);
            }

            RecordError(tied_file, result_0);
            SetPageCost(cache_slot, ComputePageCost(cache_slot));
        }
        // Wakes the threads polling in Wait so they can see the cleared flags.
        cacheLock.ReleaseWaiters();
    }

    public void ExitLock()
    {
        this._cutoff--;
        cacheLock.ExitLock();
    }

    /// <summary>
    /// Writes back all modified and unlocked pages of the given
    /// source.
    /// </summary>
    [MemberTag]
    public void InvalidateSource(int source_tag)
    {
        for (int memory = _index.Capacity2, line_index = 0;
        line_index < memory; line_index++) {
            long line_key = _index.KeyAt(line_index);
            // Only changed pages of the source qualify. The mask -9 lets through a slot whose only
            // flag is the exclusivity request.
            if (GetSourceId(line_key) == source_tag
            && _local[line_index]
            && (_lock_state[line_index] & -9) == 0) {
                _index.Lock(line_index);
                // Writes back with new_state -1, so no page enters the slot. Pinned pages use
                // state 2 and others state 3, so neither takes the detach path.
                OnMoved(line_index, _index.IsPinned(line_index)
                ? 2 : 3, line_key, -1, -1L);
                _index.Unlock(line_index);
            }
        }

        ThrowOnError(source_tag);
    }

    [MemberTag]
    public void RemoveEntry(int index)
    {
        _index.Lock(index);
    }

    public void ReleaseWaiters()
    {
        cacheLock.ReleaseWaiters();
    }

    [MemberTag]
    public void EvictPage(int source_tag, long offset)
    {
        DropPage(source_tag, offset);
        ThrowOnError(source_tag);
    }

    [MemberTag]
    public void InsertPages(int source_tag, long offset, long count)
    {
        // Drops count pages starting at offset. A count of zero or less drops nothing.
        while (count-- > 0) {
            DropPage(source_tag, offset++);
        }
        ThrowOnError(source_tag);
    }

    [MemberTag]
    public void SetReady(int cache_slot, bool ready = true)
    {
        _local[cache_slot] = ready;
    }

    /// <summary>
    /// Registers a data source and returns its source ID.
    /// </summary>
    [MemberTag]
    public int RegisterSource(IBitWriter source)
    {
        // IDs start at 1, so at most 1023 sources can be registered.
        for (int file_index = 1; file_index < _source_param.Length; file_index++) {
            if (_source_param[file_index] == null) {
                _source_param[file_index] = source;
                _source_count++;
                return file_index;
            }
        }
        throw ArchiveIoException.ForFileError("DataCache.SourceIdAllocate",
        TextBuilder.CreateParser(
        "Maximum number of source data objects reached (#).")
        .Substitute(_source_param.Length - 1, NumberStyle.Default));
    }

    /// <summary>
    /// Removes all pages of a data source and releases its source ID.
    /// Returns whether other sources remain.
    /// </summary>
    [MemberTag]
    public bool UnregisterSource(int source_tag, bool discard = false)
    {
        if (discard) {
            // When discarding, all pending write-backs of every source must finish first, so none
            // still targets this source's slots.
            while (_source_sync.Count > 0) {
                cacheLock.Wait(50);
            }
        }
        for (int memory = _index.Capacity2, line_index = 0;
        line_index < memory; line_index++) {
            long line_key = _index.KeyAt(line_index);
            if (GetSourceId(line_key) != source_tag) {
                continue;
            }
            // A slot that is busy or detached cannot be removed yet, so the loop polls until it is
            // free.
            while (_lock_state[line_index] != 0
            || _index.IsDetached(line_index)) {
                cacheLock.Wait(50);
            }
            if (discard) {
                // Clearing _local means the page is dropped without being written back.
                _local[line_index] = false;
            }
            _index.Remove(line_key);
        }
        _source_param[source_tag] = null;
        _source_count--;
        ThrowOnError(source_tag);
        // ThrowOnError runs after the ID is freed, so even a failing unregister releases the ID.
        return _source_count > 0;
    }

    /// <summary>
    /// Returns the page offset held by a cache slot, or -1 if the slot
    /// does not belong to the given source.
    /// </summary>
    [MemberTag]
    public long FindPageKey(int source_tag, int cache_slot)
    {
        // An out-of-range slot returns -1 rather than throwing.
        if (cache_slot < 0 || cache_slot >= _index.Capacity2) {
            return -1L;
        }
        long key = _index.KeyAt(cache_slot);
        if (GetSourceId(key) != source_tag) {
            return -1L;
        }
        return GetOffset(key);
    }

    [MemberTag]
    public void DiscardEntry(int index)
    {
        _index.Unlock(index);
    }

    public void Wait(int snooze_time = 50)
    {
        cacheLock.Wait(snooze_time);
    }

    [MemberTag]
    public void RemovePage(int cache_slot, int cost)
    {
        SetPageCost(cache_slot, cost);
    }

    [Hook]
    protected virtual void OnPageEvicted(int cache_slot)
    {
    }

    protected override void ReleaseResources()
    {
        if (cacheLock != null) {
            cacheLock.Dispose();
            cacheLock = null;
        }
        _index = null;
        _source_param = null;
        _local = null;
        _lock_state = null;
        _memory_cost = null;
        _source_sync = null;
        _errors = null;
        base.ReleaseResources();
    }

    protected virtual int ComputePageCost(int cache_slot)
    {
        return 0;
    }

    private void RecordError(int source_tag, ErrorInfo error)
    {
        if (error == null) {
            return;
        }
        // The error map is created lazily and set back to null by ThrowOnError once it is empty.
        if (_errors == null) {
            _errors = new ConfigHashMap<int, ErrorInfo>(ArrayUtil.IntHash,
            ArrayUtil.IntEquals, 12);
        }
        // Only the latest failure per source is kept; a success leaves a recorded failure in place.
        _errors.Put(source_tag, error);
    }

    /// <summary>
    /// Evicts pages until the total cost is within the memory limit.
    /// </summary>
    private void TrimToLimit()
    {
        // A zero limit means no budget is applied.
        if (_memory == 0) {
            return;
        }
        while (_memory_subtotal > _memory) {
            int cache_slot;
            // Stops when no slot can be evicted, which can leave the cache over budget.
            if ((cache_slot = _index.EvictionCandidate) < 0) {
                return;
            }
            // The cost is zeroed before eviction so the subtotal shrinks and the loop can end.
            RemovePage(cache_slot, 0);
            _index.Evict(cache_slot);
        }
    }

    private void DropPage(int source_tag, long offset)
    {
        long key = MakeKey(source_tag, offset);
        while (_source_sync.Contains(key)) {
            cacheLock.Wait(50);
        }
        int cache_slot;
        if ((cache_slot = _index.IndexOf(key, false)) < 0) {
            return;
        }
        // The page may be in use or detached, so the loop polls until it is idle before removing
        // it.
        while (_lock_state[cache_slot] != 0
        || _index.IsDetached(cache_slot)) {
            cacheLock.Wait(50);
        }
        _index.Remove(key);
    }

    private void ThrowOnError(int source_tag)
    {
        if (_errors == null) {
            return;
        }
        ErrorInfo error;
        // Removing the error means each failure is thrown only once.
        if ((error = _errors.Remove(source_tag, null)) == null) {
            return;
        }
        if (_errors.Count == 0) {
            _errors = null;
        }
        throw ArchiveIoException.FromInner("DataCache.ThrowOnError",
        TextBuilder.CreateParser("Cache page I/O error for source ID #.")
        .Substitute(source_tag, NumberStyle.Default), error);
    }

    [MemberTag]
    private void SetPageCost(int cache_slot, int cost)
    {
        // Applies only the change in cost. For example, a slot going from 300 to 100 takes 200 off
        // the subtotal.
        _memory_subtotal += cost - _memory_cost[cache_slot];
        _memory_cost[cache_slot] = cost;
    }
}
