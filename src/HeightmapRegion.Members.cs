/// <summary>The <see cref="IBoundedLayout"/> view of a region: its place in the shared backing array.</summary>
internal sealed partial class HeightmapRegion
{
    public int Width => width;

    public int Height => height;

    public int Left => stride == 0 ? 0 : offsetX % stride;

    public int Top => stride == 0 ? 0 : offsetX / stride;

    public bool IsSquare => width == height;

    // BufferPool keys a cached region by Top and Width against the width and height it was rented with.
    int IBoundedLayout.Top => width;

    int IBoundedLayout.Width => height;

    public bool IsEmpty => width <= 0 || height <= 0;

    /// <summary>The layers the region holds.</summary>
    public BufferOptions Options => layers;

    /// <summary>The color (texture) layer.</summary>
    public ColorBuffer Pixels => Masks;
}

internal sealed partial class HeightmapRegion
{
    /// <summary>Disposes the pool of recycled regions; the next rent makes a new, empty pool.</summary>
    internal static void ClearPool() => regionPool.Reset();
}
