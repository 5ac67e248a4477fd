internal static partial class LayerSet
{
    /// <summary>The level n of a layer with count samples per edge (2^n + 1): the floor of log2(count).</summary>
    public static int Log2(int count) => MathUtil.Log2((long)count);

    /// <summary>
    /// The cube units per cell of a layer with count samples per edge (2^n + 1): faces span 2^30
    /// units, so 2^(30 - n), with n at least 8 (a grid's Extent is at least 256 cells).
    /// </summary>
    public static int ScaleForCount(int count) => 1 << ToShift(count);

    /// <summary>
    /// The samples along the edge of the square that holds a width by height grid: a power of two
    /// plus one, e.g. 513 for 513 by 300 or for a size of 400 (height 0).
    /// </summary>
    public static int CountCells(int width, int height)
    {
        int samples = MathUtil.Max(width, height);
        return samples <= 1 ? samples : MathUtil.NextPowerOfTwo(samples - 1) + 1;
    }
}

internal static partial class LayerSet
{
    /// <summary>
    /// The shift from cube units (faces span 2^30) to the samples of a layer with count samples per
    /// edge (2^n + 1): 30 - n with n at least 8, the log2 of <see cref="ScaleForCount"/>.
    /// </summary>
    public static int ToShift(int count) => 30 - MathUtil.Log2(ProjectionMath.ClampLevel(count - 1));
}

internal static partial class LayerSet
{
    /// <summary>The memory budget of the heightmap cache in megabytes.</summary>
    public static int CacheSizeMb => TerrainCacheConfig.GetCacheSizeMb();

    /// <summary>Drops the heightmap regions pooled for reuse (pooled by their layer set); later rents allocate anew.</summary>
    public static void ClearCache() => HeightmapRegion.ClearPool();
}

internal static partial class LayerSet
{
    /// <summary>
    /// The inverse of <see cref="ScaleForCount"/>: the factor that takes a point in cube units of a
    /// layer with count samples per edge back to model units.
    /// </summary>
    public static float GetElevation(int count) => 1f / ScaleForCount(count);
}
