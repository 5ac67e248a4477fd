/// <summary>
/// Vertical anchor positions.
/// </summary>
[EnumDescriptor]
internal enum AnchorPoint
{
	Top, Middle, Bottom,
	// Unit types of UnitOfMeasure.
	Length, Angle, Scale, Linear = Length, Angular = Angle
}
