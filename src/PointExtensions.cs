/// <summary>
/// Builds a factory vector from a point's X and Y.
/// </summary>
internal static class PointExtensions
{

	[HotPath]
	public static Point2 Transform(this IVectorFactory factory, Point2 point)
	{
		return factory.Create(point.X, point.Y);
	}
}
