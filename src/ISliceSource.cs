internal partial interface ISliceSource : ConfigBase
{
	Rect GetBounds(int width, int height);

	/// <summary>
	/// Returns an ISliceSource for the given x, y, width and height.
	/// </summary>
	ISliceSource Slice(int x, int y, int width, int height);
}
