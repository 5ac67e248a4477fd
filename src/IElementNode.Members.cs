/// <summary>The names the render passes and effects use for the members of a graphics device.</summary>
internal partial interface IElementNode
{
    /// <summary>Whether clip-space depth runs from 0 to 1 (Direct3D) rather than from -1 to 1 (OpenGL).</summary>
    bool DepthZeroToOne { get; }

    /// <summary>Whether cube maps are filtered across their faces.</summary>
    bool HasSeamlessCubemaps { get; }

    /// <summary>The shader model level the device offers.</summary>
    int ShaderLevel { get; }

    /// <summary>Saves the current targets and states, to be restored by <see cref="PopState"/>.</summary>
    void PushState();

    void PopState();

    void ResetState();

    void ResetTargets();

    GpuResourceCache Resources => Cache;

    bool IsSupported(GraphicsObject2 technique) => Supports(technique);

    bool Supports(SurfaceFlags flags) => SupportsSurface(flags);

    IItemSource2 CreateEffect(GraphicsObject2 technique) => CreateItemSource(technique);

    IContainerNode CreateTarget(int width, int height, SurfaceFlags flags, long color = 0, float depth = 1, int stencil = 0) => CreateContainer(width, height, flags, color, depth, stencil);

    void BindResources(ResourceBindings bindings) => ApplyBindings(bindings);

    IContainerNode CreateSurface(int width, int height, SurfaceFlags flags, long color = 0, float depth = 1, int stencil = 0) => CreateContainer(width, height, flags, color, depth, stencil);

    /// <summary>A cube texture of the edge size, format and level count (CreateRaster).</summary>
    IRasterNode CreateCubeTexture(int size, PixelFormat format, int levels = 1, bool mipmapped = true) => CreateRaster(size, format, levels, mipmapped);

    /// <summary>Draws count primitives of the group from start (DrawGroup).</summary>
    void BindAt(IRenderGroup group, int count, int start) => DrawGroup(group, count, start);
}

/// <summary>The names the terrain view uses for a device's buffer factory, bindings and compute queue.</summary>
internal partial interface IElementNode
{
    IGridSource Buffers => GridSource;

    /// <summary>A render group of the vertex array with optional index buffer and instances (CreateGroup).</summary>
    IRenderGroup CreateBinding(VertexArray vertices, IndexBuffer indices = null, VertexArray instances = null) => CreateGroup(vertices, indices, instances);

    /// <summary>The controller that dispatches compute work on the device.</summary>
    IGridController CommandQueue => Controller;

    /// <summary>Binds a render group, or unbinds with null (DrawGroup).</summary>
    void Bind(IRenderGroup group, int count, int start) => DrawGroup(group, count, start);
}

/// <summary>The names texture loaders and model buffers use for the device and its factories.</summary>
internal partial interface IElementNode
{
    IElementNode Device => this;

    /// <summary>The format the device uses for the wanted one (IGridFactory.Transform).</summary>
    PixelFormat ChooseFormat(PixelFormat format, bool linear, PixelFormat fallback = null) => Factory.Transform(format, linear, fallback);

    IndexBuffer CreateIndexBuffer(int count, ShapeFlags flags) => GridSource.GetGrid(count, flags);

    IndexBuffer CreateIndexBuffer(int[] indices, int offset = 0, int count = 0) => GridSource.GetGridFromIndices(indices, offset, count);

    VertexArray CreateVertexArray(VertexLayout layout, int count, ShapeFlags flags) => GridSource.GetView(layout, count, flags);

    VertexArray CreateVertexArray(VertexLayout layout, ByteBuffer data) => GridSource.GetViewWith(layout, data);

    void Apply(ResourceBindings bindings) => ApplyBindings(bindings);
}
