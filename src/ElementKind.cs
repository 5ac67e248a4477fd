/// <summary>
/// Kind of element; Unknown = 0 is the default for CreateFromName.
/// </summary>
internal enum ElementKind
{
	Unknown = 0, Line = 1, Arc = 2, Curve = 3, Point = 4, Text = 5,
}
