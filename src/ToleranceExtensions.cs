/// <summary>
/// Wraps a scope node in a NormalsTexture with the given tolerance.
/// </summary>
internal static class ToleranceExtensions
{
	public static IScopeNode WithTolerance(this IScopeNode node, double tolerance = 0.01)
	{
		return new NormalsTexture(node, tolerance);
	}
}
