/// <summary>
/// Accepts a source only when every inner rasterizer accepts it, and bounds are the intersection of
/// theirs.
/// </summary>
internal sealed class LayeredRasterizer : RasterizerBase
{
    private readonly IStampStore[] rasterizers;

    public override bool Accepts(IVersionStamp source)
    {
        foreach (IStampStore rasterizer in this.rasterizers)
        {
            if (!rasterizer.Accepts(source))
            {
                return false;
            }
        }
        return true;
    }

    public override Rect2f GetBounds(IVersionStamp source)
    {
        Rect2f bounds = Rect2f.Inverted;
        bool first = true;
        foreach (IStampStore rasterizer in this.rasterizers)
        {
            Rect2f inner = rasterizer.GetBounds(source);
            bounds = first ? inner : bounds.Intersect(inner);
            first = false;
        }
        return bounds;
    }

    public override void Rasterize(IVersionStamp source, Rect2f area, ColorBuffer target, Rect region)
    {
        foreach (IStampStore rasterizer in this.rasterizers)
        {
            // Every inner rasterizer draws in turn into the same region, so later ones draw over
            // earlier ones.
            rasterizer.Rasterize(source, area, target, region);
        }
    }
}
