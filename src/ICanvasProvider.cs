/// <summary>
/// Acquires a surface canvas from a path; shared defaults to true.
/// </summary>
internal interface ICanvasProvider
{
	[Configure]
	ISurfaceCanvas Acquire(FilePath path, bool shared = true);
}
