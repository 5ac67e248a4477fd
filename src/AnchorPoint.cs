/// <summary>
/// Vertical anchor positions.
/// </summary>
[EnumDescriptor]
internal enum AnchorPoint
{
	Top, Middle, Bottom,
	// Unit types of UnitOfMeasure.
	Length, Angle, Scale, Linear = Length, Angular = Angle,
	// Unit types of the GeoTIFF keys: xat linear, xar angular.
	xat = Length, xar = Angle
}
