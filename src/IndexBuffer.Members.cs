internal partial class IndexBuffer
{
    /// <summary>The number of indices the buffer holds: the rows of its grid buffer.</summary>
    public int Length => ((IGridBuffer)this).RowCount;
}

internal partial class IndexBuffer
{
    /// <summary>The number of indices the buffer was created for.</summary>
    public int Capacity => ElementCount;
}

internal partial class IndexBuffer
{
    /// <summary>Maps count indices at the anchor for writing, as the grid buffer's Lock does.</summary>
    public ByteBuffer Lock(Anchor anchor, int count = -1) => ReadRange(anchor, count);
}
