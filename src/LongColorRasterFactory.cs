using System.Runtime.CompilerServices;

/// <summary>An object pool for the 'LongColorRaster' type.</summary>
internal sealed class LongColorRasterFactory : BufferPool
{
    /// <summary>Constructs a new instance of this object.</summary>
    [Constructor]
    public LongColorRasterFactory()
        : base(67108864)
    {
    }

    /// <summary>
    /// Resets the state of an instance handled by the pool.
    /// </summary>
    /// <param name="instance">Points to the instance to configure.</param>
    protected override void Reclaim(IBoundedLayout instance)
    {
        var raster = (LongColorRaster) instance;
        raster.Resize(0, 0, -1, -1, 1);
        raster.ColorMap = LongColorRaster.ValueRange;
    }

    /// <summary>
    /// Acquires a new instance of this object if none are present in the pool.
    /// </summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    /// <param name="group">Not used by this pool.</param>
    /// <returns>A newly constructed instance of this object.</returns>
    protected override IBoundedLayout Allocate(int rowCount, int columnCount, int group)
    {
        var pixels = new long[rowCount * columnCount];
        return new LongColorRaster(rowCount, columnCount, 0, rowCount, pixels);
    }
}
