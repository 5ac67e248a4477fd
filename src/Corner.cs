/// <summary>
/// Rectangle corners.
/// </summary>
[EnumDescriptor]
internal enum Corner
{
	TopLeft, TopRight, BottomLeft, BottomRight
}
