/// <summary>
/// Blend mode; Normal is 0 and so is the default value.
/// </summary>
internal enum BlendMode2
{
	Normal = 0, Additive = 1
}
