/// <summary>
/// Writes vertices whose elements come from a list of attributes, one after the other in the order
/// given; the stride is padded to the alignment.
/// </summary>
internal sealed class InterleavedFormat : VertexWriterBase
{
    private readonly IUpdatable[] attributes;
    private readonly VertexLayout layout;

    internal InterleavedFormat(IUpdatable[] attributes, int alignment)
    {
        this.attributes = attributes;
        VertexLayout result = VertexLayout.Empty;
        foreach (IUpdatable attribute in attributes)
        {
            result = result.Add(attribute.State);
        }
        layout = result.Align(alignment);
    }

    public override VertexLayout Bounds => layout;

    public override void Visit(Mesh mesh)
    {
        foreach (IUpdatable attribute in attributes)
        {
            attribute.Visit(mesh);
        }
    }

    public override void Begin(ByteBuffer buffer, IGridBuffer gridBuffer = null)
    {
        base.Begin(buffer, gridBuffer);
        foreach (IUpdatable attribute in attributes)
        {
            attribute.Begin(buffer);
        }
    }

    public override void End()
    {
        foreach (IUpdatable attribute in attributes)
        {
            attribute.End();
        }
        base.End();
    }

    protected override void WriteVertex(int index)
    {
        foreach (IUpdatable attribute in attributes)
        {
            attribute.Write(index);
        }
    }
}
