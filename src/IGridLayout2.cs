/// <summary>
/// Grid layout with render flags and a mapping mode, which can be painted, resized, cloned,
/// inverted and cropped.
/// </summary>
internal interface IGridLayout2 : IBoundedLayout, IBufferView, IBufferInfo, System.IEquatable<IGridLayout2>
{
	RenderFlags2 Flags { get; }

	ColorMapping Mode { get; set; }

	int Size { get; }

	void Paint(int x, int y, int width, int height, ErrorCode code);

	/// <summary>
	/// The default width and height of -1 are distinct from any real size; step defaults to 1.
	/// </summary>
	void Resize(int x = 0, int y = 0, int width = -1, int height = -1, int step = 1);

	IGridLayout2 Clone();

	IGridLayout2 Invert();

	/// <summary>
	/// offset defaults to 0.
	/// </summary>
	void Move(double scale, double offset = 0d);

	void AssignRow(int index, AudioChunk chunk);

	/// <summary>Same as <see cref="AssignRow"/>: stores the row at the index.</summary>
	void ReadFrom(int index, AudioChunk chunk) => AssignRow(index, chunk);

	void ReplaceItem(int index, AudioChunk chunk);

	IGridLayout2 Crop(int x, int y, int width, int height);
}
