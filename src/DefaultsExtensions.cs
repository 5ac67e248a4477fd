/// <summary>
/// Binds the given scope block to CubeBounds.Everything.
/// </summary>
internal static class DefaultsExtensions
{
	public static void ApplyDefaults(this IScopeBlock block)
	{
		block.Bind(CubeBounds.Everything);
	}
}
