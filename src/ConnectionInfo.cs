/// <summary>
/// A readonly trio of a Painter handler, an ILayerState sink and their BufferOptions.
/// </summary>
[Flag]
internal struct ConnectionInfo
{
	public readonly Painter Handler;
	public readonly ILayerState Sink;
	public readonly BufferOptions Options;
}
