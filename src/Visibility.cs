/// <summary>
/// Visibility state; Hidden is 0 and so is the default value.
/// </summary>
[EnumDescriptor]
internal enum Visibility
{
	Hidden, Visible,
	Area, Clipped, Contained, Default, Full, None, Partial, PixelIsArea, PixelIsPoint, Point
}
