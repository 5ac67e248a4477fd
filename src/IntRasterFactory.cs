using System.Runtime.CompilerServices;

/// <summary>An object pool for the 'IntRaster' type.</summary>
internal sealed class IntRasterFactory : BufferPool
{
    /// <summary>Constructs a new instance of this object.</summary>
    [Constructor]
    public IntRasterFactory()
        : base(33554432)
    {
    }

    /// <summary>
    /// Resets the state of an instance handled by the pool.
    /// </summary>
    /// <param name="instance">Points to the instance to configure.</param>
    protected override void Reclaim(IBoundedLayout instance)
    {
        var raster = (IntRaster) instance;
        // Size is cleared and the default colour map restored so a rented raster starts from a
        // known state.
        raster.Resize(0, 0, -1, -1, 1);
        raster.ColorMap = IntRaster.ValueRange;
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
        // A rowCount times columnCount product beyond int range overflows before allocation.
        var pixels = new int[rowCount * columnCount];
        return new IntRaster(rowCount, columnCount, 0, rowCount, pixels);
    }
}
