internal partial class IndexBuffer
{
    /// <summary>The number of indices the buffer holds: the rows of its grid buffer.</summary>
    public int Length => ((IGridBuffer)this).RowCount;
}
