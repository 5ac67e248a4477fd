/// <summary>
/// Source that can be sliced into rectangles.
/// </summary>
internal partial interface ISliceSource : ConfigBase
{
	Rect __n4643cfadde2003194a84ce2b(int width, int height);

	ISliceSource Slice(int x, int y, int width, int height);
}
