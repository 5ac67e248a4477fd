/// <summary>
/// A scene layer that also exposes ChangeKind Resources, as IDocumentNode does.
/// </summary>
internal interface ISceneLayerWithResources : ISceneLayer, ISceneItem, Disposable, IDisposableResource, System.IDisposable, StateBase, IHitTest, IRenderEvents, IDispatcher, IStartable, IMarker, IChangeSource
{
	ChangeKind Resources { get; }
}
