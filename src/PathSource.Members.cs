/// <summary>A source drawn by routing a path over the area of its bounds.</summary>
internal sealed partial class PathSource
{
    internal PathSource(Rect2d bounds, IRouteQueue<ColorBuffer> router)
    {
        this.bounds = bounds;
        Router = router;
    }

    public override Rect2f Size => Rect2f.FromOriginAndSize((float)bounds.MinX, (float)bounds.MinY, (float)bounds.Width, (float)bounds.Height);
}
