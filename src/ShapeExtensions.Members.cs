static partial class ShapeExtensions
{
    /// <summary>The shape's distance at the point, mapped through the given map.</summary>
    public static double MeasureLength(this IVectorShape shape, Point2 point, LinearMap map)
    {
        return shape.Evaluate(point.X, point.Y, map);
    }
}
