/// <summary>
/// The page memory of the cache: one buffer of pageCount pages of pageSize bytes each, slot n at
/// byte n * pageSize.
/// </summary>
internal sealed partial class FixedSizeBuffer
{
    private ByteBuffer storage;
    private readonly int pageCost;
    private readonly int pageSize;

    /// <summary>
    /// pageSize must be a power of two; each page costs its size.
    /// </summary>
    public FixedSizeBuffer(int pageSize, int pageCount) : base(pageCount)
    {
        this.pageSize = pageSize;
        pageCost = pageSize;
        storage = ByteBuffer.Allocate(pageSize * pageCount);
    }

    public ByteBuffer PageBuffer => storage;

    public int PageSize => pageSize;
}
