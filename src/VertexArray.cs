/// <summary>A GPU buffer of vertices in one <see cref="VertexLayout"/>.</summary>
internal abstract partial class VertexArray : BufferBase
{
    private readonly VertexLayout layout;

    protected VertexArray(VertexLayout layout, int count, ValueKind usage) : base(usage, count, layout.Stride)
    {
        this.layout = layout;
    }

    public VertexLayout Layout => layout;

    /// <summary>Whether the array is ready, pending or unavailable.</summary>
    public ValueKind Value => Usage;
}
