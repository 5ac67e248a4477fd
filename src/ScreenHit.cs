/// <summary>A hit on a drawn element on screen: its bounds and the point inside them.</summary>
internal sealed class ScreenHit : HitResult
{
    public readonly INode Element;
    public readonly Rect Bounds;
    public readonly Size2 Point;

    public ScreenHit(double distance, INode element, Rect bounds, Size2 point, HitResult parent) : base(distance, ValueFlags.Screen, parent)
    {
        Element = element;
        Bounds = bounds;
        Point = point;
    }
}
