using System;

/// <summary>
/// The texture pyramid of a pixel pyramid: each tile is rendered by the pyramid and encoded into
/// the texture format. The pyramid is owned and disposed with the adapter.
/// </summary>
internal sealed class PixelAdapter : DelegatingSource<PyramidSourceData>
{
    [Configure]
    public PixelAdapter(PyramidSourceData pyramid, PixelFormat format, int maxLevels) : base(pyramid, format, maxLevels)
    {
    }

    public override ConfigValue ToConfig()
    {
        return TextureBase.AdapterSchema.CreateConfig().NewInstance()
            .SetConfigured("source", (IFactory)wrapped)
            .SetChild("format", global::PixelFormat.Configurator.ToValue(format))
            .Resolve(this);
    }

    public override PyramidSourceData Decode()
    {
        return wrapped.AsPyramid();
    }

    protected override Result ReadPixels(Orientation face, int level, int x, int y, ColorBuffer buffer, int offsetX, int offsetY)
    {
        return wrapped.RenderAt(face, level, x, y, buffer, offsetX, offsetY);
    }
}
