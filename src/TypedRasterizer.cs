/// <summary>
/// Bridges the untyped rasterizer contract to a source type T0. Accepts is a type test, GetBounds
/// and Rasterize check it before casting, and subclasses implement MeasureSource and
/// RasterizeTyped.
/// </summary>
internal abstract class TypedRasterizer<T0> : RasterizerBase where T0 : class, IVersionStamp
{
    public override bool Accepts(IVersionStamp source)
    {
        return source is T0;
    }

    public sealed override Rect2f GetBounds(IVersionStamp source)
    {
        // Calls the virtual Accepts, so an override such as DefaultRasterizer's narrows which
        // sources reach the cast.
        if (!this.Accepts(source))
        {
            return Rect2f.Inverted;
        }
        Rect2f bounds;
        Rect2f stored = bounds = source.Size;
        // The source's own Size is kept unless it is within limits; only then does MeasureSource
        // replace it.
        if (stored.IsWithinLimits)
        {
            bounds = this.MeasureSource((T0)source);
        }
        return bounds;
    }

    public sealed override void Rasterize(IVersionStamp source, Rect2f area, ColorBuffer target, Rect region)
    {
        if (!this.Accepts(source))
        {
            return;
        }
        // A region that is not fully inside the target is ignored rather than clipped.
        if (!Rect.Create(0, 0, target.Width4, target.Height4).ContainsRect(region))
        {
            return;
        }
        this.RasterizeTyped((T0)source, area, target, region);
    }

    [Hook]
    protected virtual Rect2f MeasureSource(T0 source)
    {
        return Rect2f.Empty;
    }

    protected abstract void RasterizeTyped(T0 source, Rect2f area, ColorBuffer target, Rect region);
}
