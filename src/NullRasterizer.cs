/// <summary>
/// Rasterizer that accepts no source, reports Rect2f.Inverted bounds for any input and draws
/// nothing.
/// </summary>
internal sealed class NullRasterizer : RasterizerBase
{
    public override bool Accepts(IVersionStamp source)
    {
        return false;
    }

    public override Rect2f GetBounds(IVersionStamp source)
    {
        return Rect2f.Inverted;
    }

    public override void Rasterize(IVersionStamp source, Rect2f area, ColorBuffer target, Rect region)
    {
    }
}
