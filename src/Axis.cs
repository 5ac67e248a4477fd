/// <summary>
/// Axis direction; Horizontal is 0.
/// </summary>
[EnumDescriptor]
internal enum Axis
{
	Horizontal, Vertical
}
