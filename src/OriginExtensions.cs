/// <summary>The names the tile layers use for the mapping of an origin.</summary>
internal static class OriginExtensions
{
    /// <summary>The point of the plane that the coordinates map to (see <see cref="IOrigin.Project"/>).</summary>
    public static Point2 TransformPoint(this IOrigin origin, double x, double y, double z = 0d)
    {
        return origin.Project(x, y, z);
    }
}
