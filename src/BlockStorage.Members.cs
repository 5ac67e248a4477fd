/// <summary>
/// Block allocation. OffsetIndex holds every extent by start offset, used ones (IsPositive false)
/// and free ones (IsPositive true); ExtentIndex holds the free ones by length, then start. The
/// free extent that runs to long.MaxValue is the tail past the end of the data.
/// </summary>
internal sealed partial class BlockStorage
{
    public bool Readable => IsWritable;

    public bool Writable => IsModified;

    public FilePath ajng => Context;

    public void Flush() => FlushAll();

    public void Enter() => EnterLock();

    public void Exit() => ExitLock();

    internal long AllocateBlock(long length) => AllocateBestFit(length);

    internal long Allocate(long length) => AllocateBestFit(length);

    internal void Free(long block) => FreeBlock(block);

    /// <summary>Writes the buffer as the data of a block (a new one unless block fits) and returns its offset.</summary>
    internal long Create(ByteBuffer buffer, long block) => WriteBlock(buffer, block);

    /// <summary>
    /// Allocates a block of length bytes from the best-fitting free extent and returns its offset.
    /// Entries are added before the old ones are removed, so no index empties and recycles its root
    /// (which would queue a new root whose allocation comes back here).
    /// </summary>
    internal long AllocateBestFit(long length)
    {
        Extent free = ExtentIndex.Ceiling(new Extent(0L, length, false), default(Extent));
        if (free.Length < length)
        {
            throw ArchiveIoException.ForFileError("BlockStorage.Allocate", "No free extent is large enough.");
        }
        if (free.Length > length)
        {
            Extent rest = free.TrimStart(length);
            ExtentIndex.Add(rest);
            OffsetIndex.Add(rest);
            if (rest.IsUnbounded)
            {
                pendingSeek = rest.Start;
            }
        }
        ExtentIndex.Remove(free);
        OffsetIndex.Add(free.WithLength(length));
        return free.Start;
    }

    /// <summary>
    /// Frees the block at the given offset, merging it with free neighbours on either side.
    /// </summary>
    internal void FreeBlock(long block)
    {
        Extent used = OffsetIndex.Find(block, default(Extent));
        if (!used.HasLength || used.IsPositive)
        {
            return;
        }
        long start = used.Start, end = used.EndOffset;
        Extent next = OffsetIndex.Find(end, default(Extent));
        bool joinNext = next.HasLength && next.IsPositive;
        if (joinNext)
        {
            end = next.EndOffset;
        }
        Extent prev = start > 0L ? OffsetIndex.Lookup(start - 1L, default(Extent)) : default(Extent);
        bool joinPrev = prev.HasLength && prev.IsPositive && prev.EndOffset == start;
        if (joinPrev)
        {
            start = prev.Start;
        }
        Extent merged = new Extent(start, end - start, true);
        ExtentIndex.Add(merged);
        OffsetIndex.Add(merged);
        if (joinNext)
        {
            ExtentIndex.Remove(next);
            OffsetIndex.Remove(next.Start);
        }
        if (joinPrev)
        {
            ExtentIndex.Remove(prev);
            OffsetIndex.Remove(used.Start);
        }
        if (merged.IsUnbounded)
        {
            pendingSeek = merged.Start;
        }
    }
}
