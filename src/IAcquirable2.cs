/// <summary>
/// Acquires a surface canvas from a path; shared defaults to true.
/// </summary>
internal interface IAcquirable2
{
	[Configure]
	ISurfaceCanvas Acquire(FilePath path, bool shared = true);
}
