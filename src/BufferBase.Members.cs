/// <summary>The element layout of a GPU buffer and its <see cref="IGridBuffer"/> names.</summary>
internal abstract partial class BufferBase
{
    protected BufferBase(ValueKind usage, int count, int stride)
    {
        this.usage = usage;
        elementCount = count;
        elementStride = stride;
        elementBytes = stride;
    }

    public int RowCount => elementCount;

    /// <summary>The number of elements the buffer holds.</summary>
    public int Capacity => elementCount;

    public ByteBuffer ReadRange(Anchor anchor, int count = -1) => BeginWrite(anchor, count);
}
