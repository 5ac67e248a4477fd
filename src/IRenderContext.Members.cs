/// <summary>The other names callers use for the members of a render pass.</summary>
internal partial interface IRenderContext
{
    IResourceSet Resources => RenderTarget;

    IElementNode Element => Device;

    BlendMode3 Blending => Flags;

    RenderContext Context => Scene;

    RenderSurfaceManager Surfaces => RenderSurface;

    GeometryBatch Geometry => Batch;

    BlendMode3 Features => Flags;

    void Unload() => End();
}
