/// <summary>
/// Index record. The constructor normalizes any negative key or offset to -1.
/// </summary>
[Tag, Flag]
internal struct TileIndexEntry
{
    internal static readonly TileIndexEntry Empty = new TileIndexEntry(-1L, -1L, 0, 0, 0);

    public readonly int Flags;

    public readonly long FileOffset;

    public readonly int Width;

    public readonly long Key;

    public readonly int Height;

    /// <summary>
    /// A negative key means no entry, and a negative offset means an entry without data.
    /// </summary>
    public Result Kind
    {
        get
        {
            if (this.Key < 0L)
            {
                return Result.Nothing;
            }
            if (this.FileOffset < 0L)
            {
                return Result.ReadOnly;
            }
            return Result.Something;
        }
    }

    internal TileIndexEntry(long key, long fileOffset = -1L, int width = 0, int height = 0, int flags = 0)
    {
        this.Key = ((key < 0L) ? -1L : key);
        this.FileOffset = ((fileOffset < 0L) ? -1L : fileOffset);
        this.Width = width;
        this.Height = height;
        this.Flags = flags;
    }
}
