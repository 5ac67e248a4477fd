/// <summary>
/// Kind of element; Unknown = 0 is the default for CreateFromName.
/// </summary>
internal enum ElementKind
{
	Unknown = 0, Line = 1, Arc = 2, Curve = 3, Point = 4, Text = 5,
	// Image channels: a channel minus one is its offset in an RGBA pixel; Intensity (also Color, All)
	// is red, green and blue together, Void no channel.
	Intensity = 0, Color = 0, All = 0, Default = 0, Red = 1, Green = 2, Blue = 3, Alpha = 4, Void = 5,
}
