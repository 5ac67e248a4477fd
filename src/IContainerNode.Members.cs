/// <summary>The names the target bindings and the shadow passes call on a render target.</summary>
internal partial interface IContainerNode
{
    /// <summary>Whether the target can be bound as a color slot.</summary>
    bool anrv => HasColor;

    /// <summary>Whether the target can own the bindings' depth buffer.</summary>
    bool anrw => HasDepth;

    /// <summary>The target's size in pixels.</summary>
    Size2 ansa => Size;

    IGridSlice View => Slice;

    /// <summary>The target's texture, for sampling after Present.</summary>
    IGridSlice Texture => Slice;

    IGridSlice Level => Slice;

    /// <summary>What two targets must share to be interchangeable: the size, with <see cref="Kind"/>.</summary>
    Size2 Descriptor => Size;

    SurfaceFlags Kind => Flags;
}
