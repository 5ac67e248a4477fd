/// <summary>
/// Source that can be sliced into rectangles.
/// </summary>
internal interface ISliceSource : ConfigBase
{
	Rect GetBounds(int x, int y);

	ISliceSource Slice(int x, int y, int width, int height);
}
