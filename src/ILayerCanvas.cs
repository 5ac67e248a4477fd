internal partial interface ILayerCanvas : IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory, ICanvasOps, IOptioned, IAcquirable<ILayerCanvas>
{
	int Width { get; }

	double Scale { get; }

	bool IsDirty { get; }

	bool IsVisible3 { get; }

	ITypedNotifier<RegionChange> Changes { get; }

	int Count { get; }

	/// <summary>
	/// SwitchState reads On as a cube map and Off as a flat grid.
	/// </summary>
	SwitchState State { get; }

	VerticalRange Range { get; }

	int Depth { get; }

	/// <summary>
	/// Writes four samples from x, y and an orientation; SampleColumn has the same shape.
	/// </summary>
	[Synchronized]
	void SampleRow(int x, int y, Orientation orientation, out Sample first, out Sample second, out Sample third, out Sample fourth);

	[Synchronized]
	void SampleColumn(int x, int y, Orientation orientation, out Sample first, out Sample second, out Sample third, out Sample fourth);

	/// <summary>
	/// Writes sixteen samples, sample0 through sample15, through out parameters.
	/// </summary>
	[Synchronized]
	void SampleBlock(int x, int y, Orientation orientation, out Sample sample0, out Sample sample1, out Sample sample2, out Sample sample3, out Sample sample4, out Sample sample5, out Sample sample6, out Sample sample7, out Sample sample8, out Sample sample9, out Sample sample10, out Sample sample11, out Sample sample12, out Sample sample13, out Sample sample14, out Sample sample15);

	/// <summary>
	/// Defaults: every BufferOptions.Default bit, scale 1, no target, origin 0,0, unflipped.
	/// </summary>
	[Synchronized]
	HeightmapRegion Clone(CubemapRect rect, BufferOptions options = BufferOptions.Default, int scale = 1, HeightmapRegion target = null, int x = 0, int y = 0, bool flip = false);

	/// <summary>
	/// z defaults to 0.
	/// </summary>
	[Synchronized]
	Sample GetAt(int x, int y, int z = 0);

	[Synchronized]
	void SetFromArray(Edge[] edges, int count, ChannelIndex channel, BufferOptions options = BufferOptions.Default);

	/// <summary>
	/// mode defaults to Both, Horizontal and Vertical together, value 3.
	/// </summary>
	[Synchronized]
	MirrorMode Mirror(CubemapRect rect, MirrorMode mode = MirrorMode.Both);

	/// <summary>
	/// Takes the same VerticalRange type that Range returns.
	/// </summary>
	[Synchronized]
	void SetLayer(VerticalRange range);

	/// <summary>
	/// Defaults: no overwrite, BufferOptions.Default, origin 0,0.
	/// </summary>
	[Synchronized]
	void Paint(CubemapRect rect, HeightmapRegion region, bool overwrite = false, BufferOptions options = BufferOptions.Default, int x = 0, int y = 0);
}
