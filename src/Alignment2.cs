/// <summary>
/// Alignment of items; Start is 0 and is the default for CreateGrid.
/// </summary>
internal enum Alignment2
{
	Start = 0, Center = 1, End = 2, Justify = 3,
	// Resampling modes of images: Default and None keep the first mode.
	Default = 0, None = 0,
}
