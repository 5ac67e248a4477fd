/// <summary>
/// Integer bounds (Left, Top, Width, Height) with empty and square tests, offsets by index or by x
/// and y, and a Layout whose match test defaults to null.
/// </summary>
internal interface IBoundedLayout : IBufferView, IBufferInfo
{
	int Width { get; }

	bool IsSquare { get; }

	bool IsEmpty { get; }

	int Height { get; }

	int Left { get; }

	int Top { get; }

	[HotPath]
	int Offset(int index);

	[HotPath]
	int Offset(int x, int y);

	void Normalize();

	void Layout(int width, int height, IMatchTest<Rect> test = null);
}
