/// <summary>
/// Blend mode; Normal is 0 and so is the default value.
/// </summary>
internal enum ScalarOperation
{
	Normal = 0, Additive = 1,

	// Scalar operations: add (the default) or subtract.
	Default = Normal, Add = Normal, Sub = Additive, Subtract = Additive
}
