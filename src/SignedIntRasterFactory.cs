using System.Runtime.CompilerServices;

/// <summary>An object pool for the 'SignedIntRaster' type.</summary>
internal sealed class SignedIntRasterFactory : BufferPool
{
    /// <summary>Constructs a new instance of this object.</summary>
    [Constructor]
    public SignedIntRasterFactory()
        : base(33554432)
    {
    }

    /// <summary>
    /// Resets the state of an instance handled by the pool.
    /// </summary>
    /// <param name="instance">Points to the instance to configure.</param>
    protected override void Reclaim(IBoundedLayout instance)
    {
        var raster = (SignedIntRaster) instance;
        // After the reset, the raster is back to the signed range.
        raster.Resize(0, 0, -1, -1, 1);
        raster.ColorMap = SignedIntRaster.ClampSigned;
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
        return new SignedIntRaster(rowCount, columnCount, 0, rowCount, pixels);
    }
}
