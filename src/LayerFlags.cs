using System;

/// <summary>
/// Frozen = 6 is Locked | Hidden, and Active has the same value as Enabled (1), so the two cannot
/// be told apart.
/// </summary>
[Flags]
[EnumDescriptor]
internal enum LayerFlags 
{ 
	None = 0, Enabled = 1, Locked = 2, Hidden = 4, Frozen = 6, Active = 0b_001, All = 7,
	// Axis order of a coordinate system: swapped X/Y, reversed (negated) X/Y, Z pointing down.
	FlipXY = 8, InverseXY = 16, InverseZ = 32,
	AxesSwapped = FlipXY, AxesReversed = InverseXY, VerticalDown = InverseZ, Flip = FlipXY, Invert = InverseXY
}
