using System;

/// <summary>
/// Default combines every named bit plus bit 30 (Reserved), so it is not equal to any single flag.
/// </summary>
[Flags]
[EnumDescriptor]
internal enum BufferOptions
{
	None = 0, Cached = 1, Dirty = 2, Locked = 4, Hidden = 8, Reserved = 1 << 30, Default = Reserved | Cached | Dirty | Locked | Hidden,

	// Channels (the sample serializer fixes 1, 2, 4, 8; coverage is the bit it swaps for 64).
	Elevation = Cached, Texture = Dirty, Material = Locked, Displacement = Hidden, Coverage = Reserved,
	All = Elevation | Texture | Material | Displacement | Coverage,
	// A constant sample needs no coverage layer.
	AllSimple = Elevation | Texture | Material | Displacement,
	// The layers of a HeightmapRegion by their rasters.
	Height = Coverage, Slope = Displacement, Tint = Elevation, Mask = Texture, Packed = Material,
	Normal = Texture, Normals = Texture, Color = Material, Weights = Coverage,
	// Channels whose values are scaled by a vertical range.
	HasRange = Elevation | Displacement, MaskBlended = HasRange,
	Everywhere = 1 << 8, Float = 1 << 9, Trend = 1 << 10, Offscreen = 1 << 11, Clamp = 1 << 12
}
