/// <summary>
/// The data a background load produces for one cache item: its bounds, the keys it was built from,
/// and per sprite the atlas slot, the pixel image and its size.
/// </summary>
internal sealed class BufferSet
{
    public Rect Bounds;

    public IComparableKey[] Keys;

    public int[] SpriteIds;

    public int[][] Images;

    /// <summary>Width (X) and height (Y) of each image.</summary>
    public Point[] Sizes;
}
