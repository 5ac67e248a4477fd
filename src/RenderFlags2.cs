using System;

/// <summary>
/// Render bits; Glow is 24 (Shadow plus bit 16), Decorated is 14 (Fill | Stroke | Shadow), and All
/// is 31.
/// </summary>
[Flags]
[EnumDescriptor]
internal enum RenderFlags2
{
	None = 0, Outline = 1, Fill = 2, Stroke = 4, Shadow = 8, Glow = 24, Decorated = 14, All = 31,
	// Image traits: Gray = 1, Rgb = 2, Alpha = 4 (readers cast these bits), Wide for more than 8 bits a channel.
	Gray = 1, Grayscale = 1, ttv = 1, Rgb = 2, Color = 2, tty = 2, Alpha = 4, HasAlpha = 4, Translucent = 4, ttx = 4, ttu = 0,
	Standard = 6, Rgba = 6, Wide = 8, Filtered = 16, Adjusted = 32, Cached = 64, Buffered = 128, HighDynamicRange = 256,
	FloatingPoint = 512, Scalar = 1024, Gray32 = Gray | Wide, Rgba8 = Rgba, BlockCompressed = 8192, Vector3Float = 16384,
	Elevation = 32768, Normals = 65536, Colors = 131072,
	// Pyramid tile channels: Depth is a gray tile, Saturations the wide channels.
	Depth = Gray, AlphaAvailable = Alpha, Saturations = Wide, DefaultColorDistribution = Rgb | Alpha | Wide,
	Default = DefaultColorDistribution, Unknown = None,
	// Heightmap formats: Truecolor and Bits16 are the colour and wide bits; Bits24 counts only with Bits16.
	Truecolor = Rgb, Bits16 = Wide, Bits24 = 262144,
	// Export options: compressed files, with statistics and a pyramid.
	Compressed = 524288, Statistics = 1048576, Pyramid = 2097152,
	// Layer contents; the pixel formats of heightmap images are their traits.
	Texture = 4194304, Material = 8388608, Displacement = 16777216, Normal = Normals, EdgeAngle = 33554432,
	Signed16 = Gray | Wide, Rgba16 = Rgba | Wide
}
