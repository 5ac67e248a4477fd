/// <summary>
/// Contract for rasterizers: Accepts filters sources, GetBounds reports their extent, and Rasterize
/// draws into a ColorBuffer region. Default and Null are shared instances.
/// </summary>
internal abstract class RasterizerBase : IStampStore
{
    [Singleton]
    public static readonly IStampStore Default = new DefaultRasterizer();

    [Singleton]
    public static readonly IStampStore Null = new NullRasterizer();

    public abstract bool Accepts(IVersionStamp source);

    public abstract Rect2f GetBounds(IVersionStamp source);

    public abstract void Rasterize(IVersionStamp source, Rect2f area, ColorBuffer target, Rect region);
}
