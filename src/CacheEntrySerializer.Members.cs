internal sealed partial class CacheEntrySerializer
{
    int IKeyComparer<CacheEntry>.Size => EntrySize;
}
