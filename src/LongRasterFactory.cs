using System.Runtime.CompilerServices;

/// <summary>An object pool for the 'ColorBuffer' type.</summary>
internal sealed class LongRasterFactory : BufferPool
{
    /// <summary>Constructs a new instance of this object.</summary>
    [Constructor]
    public LongRasterFactory()
        : base(67108864)
    {
    }

    /// <summary>
    /// Resets the state of an instance handled by the pool.
    /// </summary>
    /// <param name="instance">Points to the instance to configure.</param>
    protected override void Reclaim(IBoundedLayout instance)
    {
        var buffer = (ColorBuffer) instance;
        // Shrinking to zero size lets the pooled buffer be handed out again for any dimensions
        // without keeping stale size or offset state.
        buffer.Resize(0, 0, -1, -1, 1);
        // Cached flags and the colour map are reset so a rented buffer never inherits the previous
        // user's settings.
        buffer.CachedFlags = RenderFlags2.None;
        buffer.ColorMap = ColorBuffer.DefaultRange;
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
        // Storage is row count times column count; a product beyond int range overflows before the
        // array is sized.
        var pixels = new long[rowCount * columnCount];
        return new ColorBuffer(rowCount, columnCount, 0, rowCount, pixels);
    }
}
