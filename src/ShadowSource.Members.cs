/// <summary>
/// A brush that paints another brush once into a shadow target and then copies that shadow on each
/// use, until <see cref="Flush"/> drops it.
/// </summary>
internal sealed partial class ShadowSource
{
    private ILayerState shadowSource;
    private RenderTarget cachedShadow;
    private readonly BufferOptions writeLayers;

    internal ShadowSource(ILayerState source, BufferOptions layers)
    {
        shadowSource = source;
        writeLayers = layers;
    }

    protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options)
    {
        if (cachedShadow == null)
        {
            RenderTarget shadow = target.Derive(shadowSource, writeLayers);
            shadowSource.Paint(painter, shadow, writeLayers);
            cachedShadow = shadow;
        }
        HeightmapRegion region = cachedShadow.Canvas;
        region.CopyLayersFrom(target.Canvas, region.Width, region.Height, options);
    }
}
