using System;

/// <summary>
/// Render bits; Glow is 24 (Shadow plus bit 16), Decorated is 14 (Fill | Stroke | Shadow), and All
/// is 31.
/// </summary>
[Flags]
[EnumDescriptor]
internal enum RenderFlags2
{
	None = 0, Outline = 1, Fill = 2, Stroke = 4, Shadow = 8, Glow = 24, Decorated = 14, All = 31
}
