/// <summary>
/// Priority levels numbered from Low = 0 to High = 2.
/// </summary>
internal enum Priority3
{
	Low = 0, Normal = 1, High = 2,

	// Contour value kinds: elevation and slope come from heights, material from the material keys.
	Elevation = Low, Slope = Normal, Medium = Normal, Material = High
}
