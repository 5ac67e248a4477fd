/// <summary>The names the geometry batches use for the members of a graphics device.</summary>
internal partial interface IElementNode
{
    IGridState GridState => State;

    /// <summary>The surface drawn to: the device's own.</summary>
    IElementNode Target => this;

    /// <summary>The effect of the technique (CreateItemSource).</summary>
    IItemSource2 CreateRenderer(GraphicsObject2 technique) => CreateItemSource(technique);

    /// <summary>Binds a render group for the following draws, or unbinds with null (DrawGroup).</summary>
    void BindGroup(IRenderGroup group, int count, int start) => DrawGroup(group, count, start);

    /// <summary>A render group of the vertex array with optional index buffer and instances (CreateGroup).</summary>
    IRenderGroup CreateRenderGroup(VertexArray vertices, IndexBuffer indices = null, VertexArray instances = null) => CreateGroup(vertices, indices, instances);
}
