/// <summary>
/// Visibility state; Hidden is 0 and so is the default value. A grid's coverage uses the same two
/// states: Hidden is area coverage (width by height cells), Visible is point coverage (samples on
/// the corners, one more per axis than cells); the other names are aliases of these two.
/// </summary>
[EnumDescriptor]
internal enum Visibility
{
	Hidden, Visible,
	Area = Hidden, PixelIsArea = Hidden, Contained = Hidden, Default = Hidden, None = Hidden,
	Point = Visible, PixelIsPoint = Visible, Clipped = Visible, Full = Visible, Partial = Visible
}
