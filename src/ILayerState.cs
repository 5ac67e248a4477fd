/// <summary>
/// An acquirable layer state with enable, lock and hide flags, depth, version and BufferOptions;
/// merge, copy, blend, simplify, scale, invert, intersect, wrap and subtract each return an
/// ILayerState.
/// </summary>
internal interface ILayerState : IAcquirable<ILayerState>, Disposable, IDisposableResource, System.IDisposable, IFactory, IOptioned
{
	bool IsEnabled { get; }

	int Depth { get; }

	bool IsLocked { get; }

	bool IsHidden { get; }

	BufferOptions Flags { get; }

	BufferOptions DefaultFlags { get; }

	int Version { get; }

	[Releases, Configure]
	ILayerState Merge([Borrowed] ILayerState other);

	[Releases, Configure]
	ILayerState Copy();

	/// <summary>
	/// Defaults match ICanvasOps.Blend: SourceOver with Normal scalar blending.
	/// </summary>
	[Releases, Configure]
	ILayerState Blend([Borrowed] ILayerState other, ColorOperation mode = ColorOperation.SourceOver, ScalarOperation blend = ScalarOperation.Normal);

	/// <summary>
	/// options defaults to BufferOptions.Default.
	/// </summary>
	[Synchronized]
	void Paint(Painter painter, RenderTarget target, BufferOptions options = BufferOptions.Default);

	void Flush();

	[Releases, Configure]
	ILayerState Simplify();

	[Releases, Configure]
	ILayerState Scale(float x, float y);

	[Configure, Releases]
	ILayerState Invert([Borrowed] ILayerState other);

	[Releases, Configure]
	ILayerState Intersect([Borrowed] ILayerState other);

	/// <summary>
	/// limit defaults to 1073741823, which is 2^30 minus 1; options to BufferOptions.Default.
	/// </summary>
	[Configure, Releases]
	ILayerState Wrap([Borrowed] ILayerCanvas canvas, BufferOptions options = BufferOptions.Default, int limit = 1073741823);

	[Releases, Configure]
	ILayerState Subtract([Borrowed] ILayerState other);
}
