/// <summary>The names the target bindings and the shadow passes call on a render target.</summary>
internal partial interface IContainerNode
{
    IGridSlice View => Slice;

    /// <summary>The target's texture, for sampling after Present.</summary>
    IGridSlice Texture => Slice;

    IGridSlice Level => Slice;

    /// <summary>What two targets must share to be interchangeable: the size, with <see cref="Kind"/>.</summary>
    Size2 Descriptor => Size;

    SurfaceFlags Kind => Flags;
}
