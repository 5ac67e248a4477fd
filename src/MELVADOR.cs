/*
 * Keeps a lock-guarded list of open, reference-counted items keyed by normalized file path, plus a
 * block-file cache of byte ranges read from dataset files. ResourceCache.Open looks an item up
 * with Find. On a miss it marks the path pending, opens the file outside the lock, and goes
 * through Load and Add, which clear the mark and wake waiters; concurrent opens of one path
 * therefore wait in Find instead of opening it twice. CachedStream forwards file calls to a
 * borrowed handle and, once attached to a DatasetFileCache, serves reads from that cache and fills
 * it on misses. DatasetFileCache writes a 64-byte header followed by block storage that holds an
 * entry map and an ordered index, whose records the serializer singletons lay out.
 */
using System;

/// <summary>
/// Add, Find and Remove do not take the lock themselves; Open and Load call them between Enter and
/// Exit, and all of them share the single ThreadLock made in the constructor.
/// </summary>
internal abstract class ResourceCache<T> : DisposableBase, CacheObject where T : class, IDictionaryStore
{
    /// <summary>
    /// Created lazily with capacity 12 on the first Add; Find drops items that DisposableHelper
    /// reports as releasable before each search.
    /// </summary>
    private IIndexedList<T> _items;

    [Borrowed]
    private ThreadLock _lock;

    /// <summary>
    /// Normalized paths whose open is in progress; reset to null rather than left empty, so a null
    /// check in Find and Add means nothing is pending.
    /// </summary>
    private IMutableList<FilePath> _pending;

    /// <summary>
    /// Builds the cached item for a freshly opened file; Load calls it before taking the lock.
    /// </summary>
    [Configure]
    protected abstract T CreateItem([Borrowed] FileHandle file);

    [Factory]
    [Configure]
    [Synchronized]
    public T Open(FilePath path, bool readOnly, ContextCallback callback = null)
    {
        FilePath normalized = path.Normalized;
        this.Enter();
        try
        {
            // Find may block here while another thread has the same path pending.
            T item = this.Find(normalized);
            if (item != null)
            {
                // A cached item that is not visible cannot serve a writable open: the reference
                // Find acquired is released in finally and a sharing violation is thrown instead
                // of returning it.
                if (!item.IsVisible && !readOnly)
                {
                    try
                    {
                        throw ArchiveIoException.FromKind("DatasetCollection.Open", item.Location, FileErrorCode.SharingViolation);
                    }
                    finally
                    {
                        item.Dispose();
                    }
                }

                return item;
            }

            // Marking the path pending before leaving the lock makes other Find calls for it wait
            // until Add or the failure path below clears the mark, so the same file is not opened
            // twice at once.
            if (this._pending == null)
            {
                this._pending = new KeyBuffer<FilePath>(12);
            }

            this._pending.Add(normalized);
        }
        finally
        {
            this.Exit();
        }

        // The file is opened and loaded after Exit, so other threads can use the cache during this
        // I/O; Load takes the lock again itself.
        try
        {
            FileHandle file = PathExtensions.CreateFile(normalized, readOnly ? FileFlags.None : FileFlags.Write | FileFlags.Shared);
            return this.Load(file, callback);
        }
        catch (Exception)
        {
            // On failure the pending mark must be cleared and waiters signalled, or Find calls for
            // this path would keep looping; the original exception is then rethrown.
            this.Enter();
            try
            {
                if (this._pending != null)
                {
                    this._pending.Remove(normalized);
                    if (this._pending.Length == 0)
                    {
                        this._pending = null;
                    }
                }

                this._lock.SignalWaiters();
            }
            finally
            {
                this.Exit();
            }

            throw;
        }
    }

    [Factory]
    [Configure]
    [Synchronized]
    public T Load([Borrowed] FileHandle file, ContextCallback callback = null)
    {
        // CreateItem runs before the lock is taken; when a callback is given, its result for the
        // file is subscribed on the item before Add publishes it.
        T item = this.CreateItem(file);
        this.Enter();
        try
        {
            if (callback != null)
            {
                item.Subscribe(callback(file));
            }

            this.Add(item);
        }
        finally
        {
            this.Exit();
        }

        return item;
    }

    [MemberTag]
    [Synchronized]
    public void Add(T item)
    {
        if (this._pending != null)
        {
            FilePath location;
            // Items without a location never had a pending mark; the location is normalized to
            // match how Open stored it.
            if (!(location = item.Location).IsEmpty)
            {
                this._pending.Remove(location.Normalized);
                if (this._pending.Length == 0)
                {
                    this._pending = null;
                }
            }
        }

        if (this._items == null)
        {
            this._items = new ArrayList<T>(12);
        }

        this._items.Add(item);
        this._lock.SignalWaiters();
    }

    public void Enter()
    {
        this._lock.EnterLock();
    }

    public void Exit()
    {
        this._lock.ExitLock();
    }

    [Configure]
    [MemberTag]
    [Synchronized]
    public T Find(FilePath path)
    {
        FilePath normalized = path.Normalized;
        // Loops while an open of this path is in progress, calling Yield(50) on the lock between
        // checks; the mark is cleared by Add or by Open's failure path.
        while (this._pending != null && this._pending.Contains(normalized))
        {
            this._lock.Yield(50);
        }

        if (this._items != null && this._items.Length > 0)
        {
            Filter<T> filter = new Filter<T>(DisposableHelper<T>.IsReleasable);
            this._items.RemoveWhere(filter);
            for (int i = 0; i < this._items.Length; i++)
            {
                T item;
                // Each item is acquired temporarily so it stays alive while its Location is
                // compared; that temporary reference is disposed in finally even on a match, where
                // a second acquired reference is what the caller receives.
                if ((item = (T)(object)this._items.GetAt(i).TryAcquire()) != null)
                {
                    try
                    {
                        if (!normalized.Equals(item.Location))
                        {
                            continue;
                        }

                        return (T)(object)item.TryAcquire();
                    }
                    finally
                    {
                        item.Dispose();
                    }
                }
            }
        }

        return default(T);
    }

    [MemberTag]
    [Synchronized]
    public void Remove(T item)
    {
        if (this._items == null)
        {
            return;
        }

        this._items.Remove(item);
    }

    [MemberTag]
    [Synchronized]
    public bool WaitFor(FilePath path, int timeout)
    {
        T item;
        if ((item = this.Find(path)) == null)
        {
            return true;
        }

        try
        {
            int deadline = PlatformInfo.ElapsedMilliseconds + timeout;
            while (true)
            {
                if (item.IsIdle)
                {
                    return true;
                }

                if (PlatformInfo.ElapsedMilliseconds > deadline)
                {
                    return false;
                }

                Job.Sleep(50);
            }
        }
        finally
        {
            item.Dispose();
        }
    }

    /// <summary>
    /// Creates the lock that every other member of this class uses.
    /// </summary>
    protected ResourceCache()
        : base(false)
    {
        this._lock = new ThreadLock();
    }

    /// <summary>
    /// Disposes the lock and drops both lists without disposing the items they hold.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (this._lock != null)
        {
            this._lock.Dispose();
            this._lock = null;
        }

        this._items = null;
        this._pending = null;
        base.ReleaseResources();
    }
}

/// <summary>
/// Passes every file operation to a borrowed handle, which it disposes on release; only Read goes
/// through an attached DatasetFileCache.
/// </summary>
internal sealed class CachedStream : FileBase
{
    /// <summary>
    /// Set together with _datasetId by Attach; a null cache sends reads straight to the file.
    /// </summary>
    private DatasetFileCache _cache;
    private DatasetId _datasetId;

    [Borrowed]
    private FileHandle _file;

    public override bool CanRead
    {
        get
        {
            return this._file.CanRead;
        }
    }

    public override bool CanWrite
    {
        get
        {
            return this._file.CanWrite;
        }
    }

    public override bool IsMemoryBacked
    {
        get
        {
            return this._file.IsMemoryBacked;
        }
    }

    public override bool IsFixedSize
    {
        get
        {
            return this._file.IsFixedSize;
        }
    }

    public override FilePath Path
    {
        get
        {
            return this._file.Location;
        }
    }

    public override void Flush()
    {
        this._file.Flush();
    }

    public override long GetLength()
    {
        return this._file.GetLength();
    }

    public override long GetTimestamp()
    {
        return this._file.GetTimestamp();
    }

    public override int Read(long position, ByteBuffer buffer, int offset = -1, int count = -1)
    {
        // Negative offset and count, the defaults, are resolved by FileBase against the buffer
        // before the cache key is built.
        ArchiveIoException.ThrowIfCannotRead(this);
        offset = FileBase.ResolveOffset(buffer, offset);
        count = FileBase.ResolveLength(buffer, count);
        if (this._cache == null)
        {
            return this._file.Read(position, buffer, offset, count);
        }

        // Ranges are keyed by exact dataset, length and position, so a read at the same position
        // with another count is a separate entry.
        CacheKey key = new CacheKey(this._datasetId, count, position);
        this._cache.Storage.EnterLock();
        bool readOnly;
        try
        {
            if (this._cache.TryRead(key, buffer, offset))
            {
                return count;
            }

            // On a miss with a writable cache, the storage lock is left during the file read and
            // re-entered afterwards, then ExitExclusive is called and the bytes stored, all before
            // the outer finally's ExitLock.
            readOnly = this._cache.ReadOnly;
            if (!readOnly)
            {
                this._cache.Storage.ExitLock();
                try
                {
                    this._file.Read(position, buffer, offset, count);
                }
                finally
                {
                    this._cache.Storage.EnterLock();
                }

                this._cache.Storage.ExitExclusive();
                this._cache.Store(key, buffer, offset, count);
            }
        }
        finally
        {
            this._cache.Storage.ExitLock();
        }

        // A read-only cache is never filled; for it the file is read here, after the storage lock
        // is released.
        if (readOnly)
        {
            this._file.Read(position, buffer, offset, count);
        }

        return count;
    }

    public override void SetLength(long length)
    {
        this._file.SetLength(length);
    }

    public override void SetTimestamp(long timestamp)
    {
        this._file.SetTimestamp(timestamp);
    }

    public override void Write(long position, ByteBuffer buffer, int offset = -1, int count = -1)
    {
        this._file.Write(position, buffer, offset, count);
    }

    /// <summary>
    /// Disposes the wrapped handle and detaches the cache without disposing it.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (this._file != null)
        {
            this._file.Dispose();
            this._file = null;
        }

        this._cache = null;
        base.ReleaseResources();
    }

    internal CachedStream([Borrowed] FileHandle file)
    {
        this._file = file;
        this._datasetId = DatasetId.Empty;
    }

    /// <summary>
    /// A null cache detaches and resets the id to Empty whatever datasetId was passed.
    /// </summary>
    internal void Attach(DatasetId datasetId, DatasetFileCache cache)
    {
        if (cache == null)
        {
            this._datasetId = DatasetId.Empty;
            this._cache = null;
            return;
        }

        this._datasetId = datasetId;
        this._cache = cache;
    }
}

internal sealed partial class DatasetFileCache : DisposableBase, FlushTarget
{
    /// <summary>
    /// Maps each cache key to its entry record; rooted at header offset 40.
    /// </summary>
    internal BlockMap<CacheKey, CacheEntry> Entries;
    /// <summary>
    /// Ordered key and timestamp index; rooted at header offset 56.
    /// </summary>
    internal OrderedIndex<CacheIndexEntry> Index;
    /// <summary>
    /// Stored at header offset 10; OpenOrCreate rebuilds the file when it differs from the
    /// requested stamp.
    /// </summary>
    internal readonly long Stamp;
    private readonly bool _readOnly;

    /// <summary>
    /// Owned by this object and disposed in ReleaseResources.
    /// </summary>
    [Borrowed]
    internal BlockStorage Storage;

    public bool ReadOnly
    {
        get
        {
            return this._readOnly;
        }
    }

    [Factory]
    [Configure]
    public static DatasetFileCache Create(FilePath path, long stamp = 0L)
    {
        FileHandle file = PathExtensions.CreateFile(path, FileFlags.Create);
        BlockStorage storage;
        try
        {
            BinaryStream stream = file.AsFile().CreateStream(65536, true);
            try
            {
                stream.WriteInt64(727905341853354121L);
                stream.WriteInt16(1);
                stream.WriteInt64(stamp);
                for (int i = 0; i < 22; i++)
                {
                    stream.WriteByte(0);
                }

                stream.WriteInt64(-1L);
                stream.WriteInt64(0L);
                stream.WriteInt64(-1L);
                stream.Flush();
            }
            finally
            {
                stream.Dispose();
            }

            storage = BlockStorage.Create(file.AsFile(), 64L);
        }
        finally
        {
            // The local handle is disposed whether or not setup succeeded.
            file.Dispose();
        }

        return new DatasetFileCache(storage, true, stamp, false);
    }

    [Factory]
    [Configure]
    public static DatasetFileCache OpenOrCreate(FilePath path, long stamp = 0L)
    {
        if (!PathExtensions.IsFile(path))
        {
            return Create(path, stamp);
        }

        DatasetFileCache cache = Open(path, false);
        if (stamp != cache.Stamp)
        {
            cache.Dispose();
            cache = Create(path, stamp);
        }

        return cache;
    }

    [Factory]
    [Configure]
    public static DatasetFileCache Open(FilePath path, bool readOnly = false)
    {
        FileHandle file = PathExtensions.CreateFile(path, readOnly ? FileFlags.None : FileFlags.Write);
        BlockStorage storage;
        long stamp;
        try
        {
            BinaryStream stream = file.AsFile().CreateStream(65536, true);
            try
            {
                if (stream.ReadInt64() != 727905341853354121L)
                {
                    throw InvalidFile("DatasetFileCache.Open", file);
                }

                if (stream.ReadInt16() != 1)
                {
                    throw InvalidFile("DatasetFileCache.Open", file);
                }

                if ((stamp = stream.ReadInt64()) < 0L)
                {
                    throw InvalidFile("DatasetFileCache.Open", file);
                }
            }
            finally
            {
                stream.Dispose();
            }

            storage = BlockStorage.Open(file.AsFile(), 64L);
        }
        finally
        {
            file.Dispose();
        }

        return new DatasetFileCache(storage, false, stamp, readOnly);
    }

    /// <summary>
    /// Compacts storage under the exclusive lock and does nothing on a read-only cache; Flush below
    /// follows the same pattern with FlushAll.
    /// </summary>
    [Synchronized]
    public void Commit()
    {
        if (this._readOnly)
        {
            return;
        }

        this.Storage.EnterExclusive();
        try
        {
            this.Storage.Compact();
        }
        finally
        {
            this.Storage.ExitLock();
        }
    }

    public void Flush()
    {
        if (this._readOnly)
        {
            return;
        }

        this.Storage.EnterExclusive();
        try
        {
            this.Storage.FlushAll();
        }
        finally
        {
            this.Storage.ExitLock();
        }
    }

    protected override void ReleaseResources()
    {
        if (this.Storage != null)
        {
            this.Storage.Dispose();
            this.Storage = null;
        }

        this.Entries = null;
        this.Index = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// create is true from Create and false from Open, choosing new or existing map and index
    /// structures; any failure disposes this object before rethrowing.
    /// </summary>
    private DatasetFileCache([Borrowed] BlockStorage storage, bool create, long stamp, bool readOnly)
        : base(false)
    {
        try
        {
            this.Storage = storage;
            this.Stamp = stamp;
            this._readOnly = readOnly;
            this.Entries = BlockMap<CacheKey, CacheEntry>.Open(create, storage, CacheEntrySerializer.Instance, CacheEntrySerializer.Instance, BlockPointer.FromAbsolute(40L));
            this.Index = OrderedIndex<CacheIndexEntry>.Create(create, storage, CacheIndexSerializer.Instance, BlockPointer.FromAbsolute(56L));
        }
        catch (Exception)
        {
            this.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Builds the invalid-file error for Open from the file's location.
    /// </summary>
    private static ArchiveIoException InvalidFile(string source, ErrorContext context)
    {
        return ArchiveIoException.ForInvalidFile(source, context.Location, "HGC", null);
    }
}

/// <summary>
/// One entry-map record: where the cached bytes live (Address), which range they hold (Key), and a
/// timestamp.
/// </summary>
[Tag]
[Flag]
internal struct CacheEntry
{
    public readonly long Address;
    public readonly CacheKey Key;
    public readonly long Timestamp;

    internal CacheEntry(long address, CacheKey key, long timestamp)
    {
        this.Address = address;
        this.Key = key;
        this.Timestamp = timestamp;
    }

    /// <summary>
    /// Drops Address to form the index record.
    /// </summary>
    internal CacheIndexEntry ToIndexEntry()
    {
        return new CacheIndexEntry(this.Key, this.Timestamp);
    }

    /// <summary>
    /// Address -1 marks the empty entry.
    /// </summary>
    internal static readonly CacheEntry Empty = new CacheEntry(-1L, new CacheKey(default(DatasetId), 0, 0L), 0L);
}

[Singleton]
internal sealed partial class CacheEntrySerializer : IKeyComparer<CacheEntry>, IEntrySerializer<CacheKey, CacheEntry>
{
    /// <summary>
    /// 48 bytes per record: the 32-byte key, then Address and Timestamp as Int64, the same order
    /// Read and Write use.
    /// </summary>
    public int EntrySize
    {
        get
        {
            return CacheKeySerializer.Instance.KeySize + 16;
        }
    }

    /// <summary>
    /// Lets the map search by key alone, ordering through CacheKey.CompareTo.
    /// </summary>
    public int Compare(CacheKey key, CacheEntry entry)
    {
        return key.CompareTo(entry.Key);
    }

    public CacheEntry Read(BinaryStream stream)
    {
        CacheKey key = CacheKeySerializer.Instance.Read(stream);
        long address = stream.ReadInt64();
        long timestamp = stream.ReadInt64();
        return new CacheEntry(address, key, timestamp);
    }

    public CacheKey GetKey(CacheEntry entry)
    {
        return entry.Key;
    }

    public void Write(BinaryStream stream, CacheEntry entry)
    {
        CacheKeySerializer.Instance.Write(stream, entry.Key);
        stream.WriteInt64(entry.Address);
        stream.WriteInt64(entry.Timestamp);
    }

    public CacheEntrySerializer()
    {
    }

    internal static readonly CacheEntrySerializer Instance = new CacheEntrySerializer();
}

[Tag]
[Flag]
internal partial struct CacheKey : IComparable<CacheKey>
{
    public readonly DatasetId Dataset;
    public readonly int Size;
    public readonly long Offset;

    internal CacheKey(DatasetId dataset, int size, long offset)
    {
        this.Dataset = dataset;
        this.Size = size;
        this.Offset = offset;
    }

    internal static readonly CacheKey Empty = new CacheKey(default(DatasetId), 0, 0L);
}

[Singleton]
internal sealed partial class CacheKeySerializer : IKeyComparer<CacheKey>
{
    /// <summary>
    /// 32 bytes: Offset (8), Size (4), the dataset Guid halves High and Low (8 each) and Revision
    /// (4), the order Read and Write use.
    /// </summary>
    public int KeySize
    {
        get
        {
            return 32;
        }
    }

    public CacheKey Read(BinaryStream stream)
    {
        long offset = stream.ReadInt64();
        int size = stream.ReadInt32();
        long high = stream.ReadInt64();
        long low = stream.ReadInt64();
        int revision = stream.ReadInt32();
        return new CacheKey(new DatasetId(new Guid128(high, low), revision), size, offset);
    }

    public void Write(BinaryStream stream, CacheKey key)
    {
        stream.WriteInt64(key.Offset);
        stream.WriteInt32(key.Size);
        stream.WriteInt64(key.Dataset.Guid.High);
        stream.WriteInt64(key.Dataset.Guid.Low);
        stream.WriteInt32(key.Dataset.Revision);
    }

    public CacheKeySerializer()
    {
    }

    internal static readonly CacheKeySerializer Instance = new CacheKeySerializer();
}

[Tag]
[Flag]
internal partial struct CacheIndexEntry : IComparable<CacheIndexEntry>
{
    public readonly CacheKey Key;
    public readonly long Timestamp;

    internal CacheIndexEntry(CacheKey key, long timestamp)
    {
        this.Key = key;
        this.Timestamp = timestamp;
    }
}

[Singleton]
internal sealed partial class CacheIndexSerializer : IKeyComparer<CacheIndexEntry>
{
    /// <summary>
    /// 40 bytes: the 32-byte key followed by the Int64 timestamp.
    /// </summary>
    public int EntrySize
    {
        get
        {
            return CacheKeySerializer.Instance.KeySize + 8;
        }
    }

    public CacheIndexEntry Read(BinaryStream stream)
    {
        CacheKey key = CacheKeySerializer.Instance.Read(stream);
        long timestamp = stream.ReadInt64();
        return new CacheIndexEntry(key, timestamp);
    }

    public void Write(BinaryStream stream, CacheIndexEntry entry)
    {
        CacheKeySerializer.Instance.Write(stream, entry.Key);
        stream.WriteInt64(entry.Timestamp);
    }

    public CacheIndexSerializer()
    {
    }

    internal static readonly CacheIndexSerializer Instance = new CacheIndexSerializer();
}
