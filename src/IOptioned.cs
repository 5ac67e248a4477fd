/// <summary>
/// Exposes read-only BufferOptions; canvases, layer states, sinks, selectors and surfaces inherit
/// it.
/// </summary>
internal interface IOptioned
{
	BufferOptions Options { get; }
}
