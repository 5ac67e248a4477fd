/// <summary>
/// A layer canvas that is also a dictionary store, with an ISurface set through a synchronized
/// Attach.
/// </summary>
internal interface ISurfaceCanvas : ILayerCanvas, IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory, ICanvasOps, IOptioned, IAcquirable<ILayerCanvas>, IDictionaryStore, ErrorContext
{
	ISurface Surface { get; }

	[Synchronized]
	void Attach(ISurface surface);
}
