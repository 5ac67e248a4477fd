/// <summary>A GPU buffer of 16- or 32-bit vertex indices.</summary>
internal abstract partial class IndexBuffer : BufferBase
{
    protected IndexBuffer(int count, int stride, ValueKind usage) : base(usage, count, stride)
    {
    }

    /// <summary>Whether the buffer is ready, pending or unavailable.</summary>
    public ValueKind Value => Usage;
}
