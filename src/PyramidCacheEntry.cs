/// <summary>The pyramid cache entry descriptor that the terrain module sets up at start.</summary>
internal static class PyramidCacheEntry
{
    public static readonly ReadContext Descriptor = new ReadContext();
}
