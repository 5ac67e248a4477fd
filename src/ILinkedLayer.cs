/// <summary>
/// A layer canvas with a settable Parent canvas marked Owner; ICanvasOps.Start returns one.
/// </summary>
internal interface ILinkedLayer : ILayerCanvas, IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory, ICanvasOps, IOptioned, IAcquirable<ILayerCanvas>
{
	[Owner]
	ILayerCanvas Parent { get; set; }
}
