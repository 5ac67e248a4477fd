using System;

internal sealed partial class DatasetFileCache
{
    /// <summary>
    /// Copies the cached bytes of key into buffer at offset; false when key is not cached. The
    /// caller holds the storage lock.
    /// </summary>
    internal bool TryRead(CacheKey key, ByteBuffer buffer, int offset)
    {
        CacheEntry entry = Entries.Find(key, CacheEntry.Empty);
        if (entry.Address < 0L)
        {
            return false;
        }
        Storage.ReadAt(entry.Address, 0L, buffer, offset, key.Size);
        return true;
    }

    /// <summary>
    /// Stores count bytes of buffer at offset under key, replacing an earlier entry, and records
    /// the time in Index. The caller holds the storage lock exclusively.
    /// </summary>
    internal void Store(CacheKey key, ByteBuffer buffer, int offset, int count)
    {
        CacheEntry old = Entries.Find(key, CacheEntry.Empty);
        if (old.Address >= 0L)
        {
            Entries.Remove(key);
            Index.Remove(old.ToIndexEntry());
            Storage.FreeBlock(old.Address);
        }
        ByteBuffer copy = ByteBuffer.Allocate(count);
        buffer.CopyRange(offset, copy, 0, count);
        copy.Limit = count;
        long address = Storage.WriteBlock(copy);
        CacheEntry entry = new CacheEntry(address, key, DateTime.UtcNow.Ticks);
        Entries.Add(entry);
        Index.Add(entry.ToIndexEntry());
    }
}
