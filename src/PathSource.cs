internal sealed partial class PathSource : SourceBase2
{
    private readonly Rect2d bounds;
    /// <summary>
    /// Router that DefaultRasterizer asks to route into the cropped target view.
    /// </summary>
    internal readonly IRouteQueue<ColorBuffer> Router;

    public override IVersionStamp Resolve()
    {
        return this;
    }
}
