internal sealed partial class CacheKeySerializer
{
    int IKeyComparer<CacheKey>.Size => KeySize;
}
