internal sealed partial class CacheIndexSerializer
{
    int IKeyComparer<CacheIndexEntry>.Size => EntrySize;
}
