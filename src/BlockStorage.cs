/*
 * Stores variable-length blocks in a file region that starts with a 32-byte header, and tracks
 * space in two on-disk maps: OffsetIndex, keyed by block offset, and ExtentIndex, which starts out
 * holding only the free extent. Create writes the header and two 8192-byte root pages, and Open
 * checks the header and loads both roots. Block reads and writes go straight to the file at origin
 * plus the block offset. Queued frees and cache-node allocations wait in pendingFrees and
 * pendingWrites until ProcessPending drains them from FlushAll or GetBlockLength. A counter-based
 * lock, built on PageBuffer's lock and wait calls, admits many shared holders or one exclusive
 * holder.
 */
using System;

internal sealed partial class BlockStorage : DisposableBase, IBlockStorage, CacheObject, IFileSeekable, IPagedStorage, FlushTarget, IDataStream, ErrorContext {

    /// <summary>
    /// Keyed by block offset relative to origin; the Extent found gives the block's length, as
    /// LookupOffset reads it.
    /// </summary>
    [Borrowed]
    internal BlockMap<long, Extent> OffsetIndex;
    [Borrowed]
    internal IIndexedList<BlockMapBase> Pages;
    [Borrowed]
    internal NodeArray PageBuffer;
    [Borrowed]
    internal FileHandle BaseStream;
    /// <summary>
    /// After creation this holds just the single free extent starting at 16384; GetBlockLength runs
    /// Ceiling lookups on it.
    /// </summary>
    [Borrowed]
    internal BlockMap<Extent, Extent> ExtentIndex;
    /// <summary>
    /// Lock state: 0 means free, a positive value counts shared holders, and -1 marks one exclusive
    /// holder.
    /// </summary>
    private int lockCount;
    /// <summary>
    /// Absolute file position of the first byte after the 32-byte header; every block offset is
    /// relative to it.
    /// </summary>
    internal readonly long origin;
    internal IDeque<long> pendingFrees;
    /// <summary>
    /// Cache nodes waiting for an offset; ProcessPending allocates only those still attached to a
    /// cache.
    /// </summary>
    internal IDeque<CacheNodeBase> pendingWrites;
    /// <summary>
    /// Requested file length relative to origin, applied by FlushAll; -1 means no resize is
    /// pending.
    /// </summary>
    private long pendingSeek;
    /// <summary>
    /// EnterLock and WaitForReaders use these counts to decide whether waiting readers or waiting
    /// writers go first.
    /// </summary>
    private int waitingReaders;
    private int waitingWriters;

    public bool IsWritable => true;

    /// <summary>
    /// Mirrors the file's writable state, so FlushAll and ReleaseResources skip their flush work on
    /// a non-writable file.
    /// </summary>
    public bool IsModified => BaseStream.Writable;

    public FilePath Context => BaseStream.ajng;

    /// <summary>
    /// Header, little-endian: 8-byte magic, 2-byte version 1, 8-byte offset-index root (0), 8-byte
    /// extent-index root (8192), then 6 zero bytes, 32 in all. The file is first sized to offset +
    /// 32 + 16384 so both root pages fit; offset 1000 gives 17416 bytes.
    /// </summary>
    [Configure][Factory] public static BlockStorage Create([Borrowed] FileHandle file, long offset) {
        ArchiveIoException.ThrowIfCannotRead(file);
        ArchiveIoException.ThrowIfCannotWrite(file);
        file.Resize(offset + 32L + 16384L);
        BlockStorage storage;
        using (BinaryStream header = file.AcquireFile().GetBufferedStream(8192, true)) {
            header.Endianness = ByteOrder.LittleEndian;
            header.Position = offset;
            header.WriteInt64(727905342139351689L);
            header.WriteInt16(1);
            header.WriteInt64(0L);
            header.WriteInt64(8192L);
            for (int i = 0; i < 6; i++) {
                header.WriteByte(0);
            }
            // Origin is offset + 32, so the roots written next land at origin and at origin +
            // 8192.
            storage = new BlockStorage(file, offset + 32L, 0L, 8192L);
            storage.EnterExclusive();
            try {
                storage.WriteInitialIndexes(header);
            } finally {
                storage.ExitLock();
            }
            header.Finish();
        }
        return storage;
    }

    /// <summary>
    /// The 32-byte header is read and checked first: a wrong magic or version, or a negative root
    /// offset, throws the error from CreateError. The roots are then read through a second, larger
    /// buffered stream at origin plus each stored offset.
    /// </summary>
    [Configure][Factory] public static BlockStorage Open([Borrowed] FileHandle file, long offset) {
        ArchiveIoException.ThrowIfCannotRead(file);
        BinaryStream header;
        long indexOffset, extentOffset;
        using (header = file.AcquireFile().GetBufferedStream(32, false)) {
            header.Endianness = ByteOrder.LittleEndian;
            header.Position = offset;
            if (header.ReadInt64() != 727905342139351689L) {
                throw CreateError("BlockStorage.Open", header);
            }
            if (header.ReadInt16() != 1) {
                throw CreateError("BlockStorage.Open", header);
            }
            if ((indexOffset = header.ReadInt64()) < 0L) {
                throw CreateError("BlockStorage.Open", header);
            }
            if ((extentOffset = header.ReadInt64()) < 0L) {
                throw CreateError("BlockStorage.Open", header);
            }
            // Skips the 6 padding bytes that complete the 32-byte header.
            header.Skip(6L);
        }
        header = file.AcquireFile().GetBufferedStream(8192, false);
        using (header) {
            header.Endianness = ByteOrder.LittleEndian;
            header.Position = offset;
            BlockStorage storage = new BlockStorage(file, offset + 32L, indexOffset, extentOffset);
            // Both roots are loaded under a shared lock. The storage is returned from inside the
            // try, and the finally releases the lock whether or not a read throws.
            storage.EnterLock();
            try {
                BlockIndexNode<long, Extent> indexRoot;
                storage.OffsetIndex.root = indexRoot = (BlockIndexNode<long, Extent>)storage.OffsetIndex.CreateBlock(storage.OffsetIndex.rootOffset);
                header.Position = storage.origin + indexOffset;
                indexRoot.ReadFrom(header);
                BlockIndexNode<Extent, Extent> extentRoot;
                storage.ExtentIndex.root = extentRoot = (BlockIndexNode<Extent, Extent>)storage.ExtentIndex.CreateBlock(storage.ExtentIndex.rootOffset);
                header.Position = storage.origin + extentOffset;
                extentRoot.ReadFrom(header);
                return storage;
            } finally {
                storage.ExitLock();
            }
        }
    }

    /// <summary>
    /// Drains pending frees and writes first so ExtentIndex is current. It then returns the Start
    /// of the ceiling of a probe extent with start 0 and the given length, or the Start of
    /// default(Extent) when nothing qualifies.
    /// </summary>
    [MemberFlag]
    public long GetBlockLength(long length) {
        ArchiveIoException.ThrowIfCannotWrite(this);
        ProcessPending();
        return ExtentIndex.Ceiling(new Extent(0L, length, false), default(Extent)).Start;
    }

    /// <summary>
    /// Takes PageBuffer's lock and keeps it until ExitLock. While an exclusive holder exists, the
    /// caller counts as a waiting reader and polls in 50 ms waits until waiting readers outnumber
    /// waiting writers: with one of each the reader waits, with two readers and one writer they
    /// proceed. Going from 0 to 1 holder wakes the waiters.
    /// </summary>
    public void EnterLock() {
        PageBuffer.EnterLock();
        if (lockCount < 0) {
            waitingReaders++;
            do {
                PageBuffer.Wait(50);
            } while (lockCount < 0 || waitingWriters >= waitingReaders);
            waitingReaders--;
        }
        if (lockCount++ == 0) {
            PageBuffer.ReleaseWaiters();
        }
    }

    /// <summary>
    /// Waits in WaitForReaders until no holder remains, then marks the lock exclusive with -1 and
    /// wakes waiters.
    /// </summary>
    public void EnterExclusive() {
        PageBuffer.EnterLock();
        if (lockCount != 0) {
            WaitForReaders();
        }
        lockCount = -1;
        PageBuffer.ReleaseWaiters();
    }

    [MemberFlag]
    public void Compact() {
        ArchiveIoException.ThrowIfCannotWrite(this);
        FlushAll();
        OffsetIndex.Commit();
        ExtentIndex.Commit();
        BinaryStream io;
        for (int i = 0; i < Pages.Length; i++) {
            Pages.GetAt(i).Commit();
        }
        pendingFrees.Clear();
        pendingWrites.Clear();
        BaseStream.Resize(origin + 16384L);
        pendingSeek = -1L;
        io = BaseStream.AcquireFile().GetBufferedStream(8192, true);
        using (io) {
            io.Endianness = ByteOrder.LittleEndian;
            this.WriteInitialIndexes(io);
            io.Finish();
        }
        FlushAll();
    }

    /// <summary>
    /// Leaving exclusive state sets the count back to 0. Leaving shared state decrements it and
    /// wakes waiters only when the last holder leaves. Either way the PageBuffer lock is released
    /// last.
    /// </summary>
    public void ExitLock() {
        if (lockCount < 0) {
            lockCount = 0;
            PageBuffer.ReleaseWaiters();
        }
        else {
            if (--lockCount == 0) {
                PageBuffer.ReleaseWaiters();
            }
        }
        PageBuffer.ExitLock();
    }

    /// <summary>
    /// Pending work is processed before page and index root offsets are saved, so those offsets
    /// include any blocks just allocated. A pending resize is then applied and the file flushed.
    /// </summary>
    public void FlushAll() {
        if (!IsModified) {
            return;
        }
        ProcessPending();
        for (int i = 0; i < Pages.Length; i++) {
            Pages.GetAt(i).SaveRootOffset();
        }
        OffsetIndex.SaveRootOffset();
        ExtentIndex.SaveRootOffset();
        if (pendingSeek >= 0L) {
            BaseStream.Resize(origin + pendingSeek);
            pendingSeek = -1L;
        }
        BaseStream.FlushNow();
    }

    /// <summary>
    /// Returns null for block -1, or when LookupOffset gives a length of 0 or less. The reuse
    /// buffer is rewound and used if its capacity covers the length; otherwise it is disposed and a
    /// new one allocated. The caller must hold PageBuffer.cacheLock, which is released during the
    /// file read and re-entered in the finally.
    /// </summary>
    [Configure][MemberTag]
    public ByteBuffer ReadBlock(long block, [Borrowed] ByteBuffer reuse = null) {
        if (block == -1L) {
            return null;
        }
        int length;
        if ((length = (int)LookupOffset(block)) <= 0) {
            return null;
        }
        ByteBuffer buffer;
        if (reuse != null) {
            if (reuse.Capacity >= length) {
                buffer = reuse;
                buffer.Rewind();
            }
            else {
                reuse.Dispose();
                buffer = ByteBuffer.Allocate(length);
            }
        }
        else {
            buffer = ByteBuffer.Allocate(length);
        }
        PageBuffer.cacheLock.ExitLock();
        try {
            ReadRaw(block, 0L, buffer, 0, length);
        }
        finally {
            PageBuffer.cacheLock.EnterLock();
        }
        return buffer;
    }

    public void SignalWaiters() {
        PageBuffer.ReleaseWaiters();
    }

    /// <summary>
    /// By default start is the buffer position and count runs to the limit: position 4 and limit 20
    /// read 16 bytes into the buffer from index 4. cacheLock is released around the read, as in
    /// ReadBlock.
    /// </summary>
    [MemberTag]
    public void ReadAt(long block, long position, ByteBuffer buffer, int start = -1, int count = -1) {
        if (start == -1) {
            start = buffer.Position;
        }
        if (count == -1) {
            count = buffer.Limit - start;
        }
        PageBuffer.cacheLock.ExitLock();
        try {
            ReadRaw(block, position, buffer, start, count);
        }
        finally {
            PageBuffer.cacheLock.EnterLock();
        }
    }

    /// <summary>
    /// Writes the buffer's remaining bytes and returns the block offset used. An existing block is
    /// kept only if its recorded length matches exactly: a 100-byte block given 120 bytes is freed,
    /// and AllocateBestFit(120) supplies a new one. An empty buffer with no block yields -1. The
    /// buffer is disposed on every path.
    /// </summary>
    [MemberFlag]
    public long WriteBlock([Borrowed] ByteBuffer buffer, long block = -1L) {
        ArchiveIoException.ThrowIfCannotWrite(this);
        try {
            int length = buffer.Remaining;
            if (block != -1L && LookupOffset(block) != length) {
                FreeBlock(block);
                block = -1L;
            }
            if (block == -1L) {
                if (!buffer.HasRemaining) {
                    return -1L;
                }
                block = AllocateBestFit(length);
            }
            PageBuffer.cacheLock.ExitLock();
            try {
                WriteRaw(block, 0L, buffer, buffer.Position, length);
            }
            finally {
                PageBuffer.cacheLock.EnterLock();
            }
            return block;
        }
        finally {
            buffer.Dispose();
        }
    }

    /// <summary>
    /// Returns the length stored for the block, or the length of default(Extent) when the block is
    /// absent.
    /// </summary>
    [MemberTag]
    public long LookupOffset(long block) {
        return OffsetIndex.Find(block, default(Extent)).Length;
    }

    public void Yield(int millisecondsTimeout = 50) {
        PageBuffer.Wait(millisecondsTimeout);
    }

    [MemberTag]
    public void WriteAt(long block, long position, ByteBuffer buffer, int start = -1, int count = -1) {
        ArchiveIoException.ThrowIfCannotWrite(this);
        if (start == -1) {
            start = buffer.Position;
        }
        if (count == -1) {
            count = buffer.Limit - start;
        }
        PageBuffer.cacheLock.ExitLock();
        try {
            WriteRaw(block, position, buffer, start, count);
        }
        finally {
            PageBuffer.cacheLock.EnterLock();
        }
    }

    /// <summary>
    /// Removes one shared count held by the caller, waits for any other holders to leave, then
    /// takes exclusive state; a count of 1 drops to 0 and is set straight to -1.
    /// </summary>
    public void ExitExclusive() {
        lockCount -= 1;
        if (lockCount != 0) {
            WaitForReaders();
        }
        lockCount = -1;
        PageBuffer.ReleaseWaiters();
    }

    /// <summary>
    /// Sets the count to exactly one shared holder, whatever it was before, then wakes waiters.
    /// </summary>
    public void BeginLock() {
        lockCount = 1;
        PageBuffer.ReleaseWaiters();
    }

    /// <summary>
    /// Writable storage is first flushed under the exclusive lock. A TinmanException from that
    /// flush is logged when Logger.moz allows it, and disposal carries on. Pages, indexes, file and
    /// page buffer are then disposed and nulled, each only if still set.
    /// </summary>
    protected override void ReleaseResources() {
        if (IsModified) {
            try {
                EnterExclusive();
                try {
                    FlushAll();
                }
                finally {
                    ExitLock();
                }
            }
            catch(TinmanException ex) {
                if (Logger.moz(TypeTag)) {
                    Logger.ReportError(TypeTag, ex);
                }
            }
        }
        if (Pages != null) {
            DisposableHelper<BlockMapBase>.DisposeList(Pages);
            Pages = null;
        }
        if (OffsetIndex != null) {
            OffsetIndex.Dispose();
            OffsetIndex = null;
        }
        if (ExtentIndex != null) {
            ExtentIndex.Dispose();
            ExtentIndex = null;
        }
        if (BaseStream != null) {
            BaseStream.Dispose();
            BaseStream = null;
        }
        if (PageBuffer != null) {
            PageBuffer.Dispose();
            PageBuffer = null;
        }
        pendingWrites = null;
        pendingFrees = null;
        base.ReleaseResources();
    }

    // c'tor:
    private BlockStorage([Borrowed] FileHandle file, long start, long indexOffset, long extentOffset) : base(false) {
        // lockCount stays 1 while both index maps are built and drops to 0 only on success; any
        // exception disposes the partial object and is rethrown.
        try {
            BaseStream = file;
            origin = start;
            Pages = new ArrayList<BlockMapBase>(12);
            pendingWrites = new Deque<CacheNodeBase>(12);
            pendingFrees = new Deque<long>(12);
            PageBuffer = StorageDefaults.GetSharedBuffer();
            PairKeySerializer keySerializer = new PairKeySerializer();
            PairSerializer extentSerializer = new PairSerializer();
            pendingSeek = -1L;
            lockCount = 1;
            PageBuffer.EnterLock();
            try {
                // The root pointers sit in the header at offset + 10 and offset + 18, just after
                // the 8-byte magic and 2-byte version.
                OffsetIndex = new BlockMap<long, Extent>(this, keySerializer, keySerializer, PageBuffer, indexOffset, BlockPointer.FromAbsolute(start + 10L - 32L));
                ExtentIndex = new BlockMap<Extent, Extent>(this, extentSerializer, extentSerializer, PageBuffer, extentOffset, BlockPointer.FromAbsolute(start + 18L - 32L));
            }
            finally {
                PageBuffer.ExitLock();
            }
            lockCount = 0;
        }
        catch(System.Exception) {
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// Open throws this error for each of its header checks, built from the context's ajng value
    /// and the tag "BST".
    /// </summary>
    internal static ArchiveIoException CreateError(string operation, ErrorContext context) {
        return ArchiveIoException.ForInvalidFile(operation, context.ajng, "BST", null);
    }

    /// <summary>
    /// The offset-index root records three extents: itself at 0 and the extent-index root at 8192,
    /// both 8192 bytes and flagged false, plus the free extent from 16384 to long.MaxValue, flagged
    /// true. The extent-index root holds only that free extent, and each root is written to its own
    /// page.
    /// </summary>
    [MemberFlag]
    private void WriteInitialIndexes(BinaryStream io) {
        int freeStart = 16384;
        Extent free = new Extent(freeStart, long.MaxValue - freeStart, true);
        BlockIndexNode<long, Extent> indexRoot;
        OffsetIndex.root = indexRoot = (BlockIndexNode<long, Extent>)OffsetIndex.CreateBlock(OffsetIndex.rootOffset);
        indexRoot.InitWithValues(new Extent(0L, 8192L, false), new Extent(8192L, 8192L, false), free);
        io.Position = origin;
        indexRoot.WriteTo(io);
        BlockIndexNode<Extent, Extent> extentRoot;
        ExtentIndex.root = extentRoot = (BlockIndexNode<Extent, Extent>)ExtentIndex.CreateBlock(ExtentIndex.rootOffset);
        extentRoot.InitWithValue(free);
        io.Position = origin + 8192L;
        extentRoot.WriteTo(io);
    }

    /// <summary>
    /// All queued frees run before each write. A queued node is allocated only if it still has a
    /// BlockCache and no offset yet, and is registered in the cache only if still attached after
    /// Allocate. The outer loop repeats until a pass frees or allocates nothing.
    /// </summary>
    private void ProcessPending() {
        bool changed;
        do {
            changed = false;
            while (pendingFrees.Length > 0 || pendingWrites.Length > 0) {
                while (pendingFrees.Length > 0) {
                    FreeBlock(pendingFrees.TakeOldest());
                    changed = true;
                }
                if (pendingWrites.Length > 0) {
                    CacheNodeBase node = pendingWrites.TakeOldest();
                    if (node.BlockCache != null && node.Offset < 0L) {
                        node.Allocate();
                        if (node.BlockCache != null) {
                            node.RegisterInCache(true);
                        }
                        changed = true;
                    }
                }
            }
        } while (changed);
    }

    /// <summary>
    /// The absolute position is origin + block + position; origin 1032, block 16384 and position 10
    /// read at 17426.
    /// </summary>
    internal void ReadRaw(long block, long position, ByteBuffer buffer, int start, int count) {
        BaseStream.ReadRange(origin + block + position, buffer, start, count);
    }

    /// <summary>
    /// Uses the same origin-relative address as ReadRaw.
    /// </summary>
    internal void WriteRaw(long block, long position, ByteBuffer buffer, int start, int count) {
        BaseStream.WriteRange(origin + block + position, buffer, start, count);
    }

    /// <summary>
    /// Raising waitingWriters keeps readers blocked in EnterLock waiting while writers are at least
    /// as many. It polls in 50 ms waits until the count reaches 0, then wakes the others.
    /// </summary>
    private void WaitForReaders() {
        waitingWriters++;
        do {
            PageBuffer.Wait(50);
        } while (lockCount != 0);
        waitingWriters--;
        PageBuffer.ReleaseWaiters();
    }

}
