/// <summary>
/// Vertical anchor positions.
/// </summary>
[EnumDescriptor]
internal enum AnchorPoint
{
	Top, Middle, Bottom
}
