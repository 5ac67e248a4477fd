/// <summary>
/// Rectangle corners.
/// </summary>
[EnumDescriptor]
internal enum Corner
{
	TopLeft, TopRight, BottomLeft, BottomRight,
	// Vertical references of a height: none (as given), ellipsoid, geoid, terrain, surface; up/down and
	// upper/lower select the side of a height interval.
	None, Ellipsoid, Geoid, Terrain, Surface, Up, Down, Upper, Lower, Default = None
}
