internal partial class VertexLayout
{
    /// <summary>A layout of one element of count components at offset 0.</summary>
    public VertexLayout(Direction2 usage, ColorIndex type, int count, Permission access)
    {
        VertexElement element = new VertexElement(usage, type, count, access, 0);
        elements = new[] { element };
        stride = element.Size;
    }
}
