/// <summary>
/// Normalizes the transforms, then scales them by negative half the width.
/// </summary>
static class OffsetExtensions
{
	public static IVectorShape CenterOn(this IVectorTransforms transforms, double width = 0)
	{
		return transforms.Normalize().Scaled(-width / 2);
	}
}
