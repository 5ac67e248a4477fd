internal partial interface IGridSource
{
    /// <summary>An index buffer of count indices (GetGrid).</summary>
    IndexBuffer CreateIndexBuffer(int count, ShapeFlags flags) => GetGrid(count, flags);
}
