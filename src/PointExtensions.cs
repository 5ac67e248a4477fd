internal static class PointExtensions
{

	/// <summary>
	/// Rebuilds the point through the factory.
	/// </summary>
	[HotPath]
	public static Point2 Transform(this IVectorFactory a, Point2 b)
	{
		return a.Create(b.mhn, b.mho);
	}
}
