/// <summary>
/// A scene item with a parent ISceneNode and Enabled flag that binds to a size, registers batches,
/// unregisters element nodes, and adds or tries to remove graph nodes.
/// </summary>
internal interface ISceneLayer : ISceneItem, Disposable, IDisposableResource, System.IDisposable, StateBase, IHitTest, IRenderEvents, IDispatcher, IStartable, IMarker
{
	[Indexed]
	ISceneNode ParentView { get; }

	bool Enabled { get; set; }

	void Bind(Size2 size, IValueMatcher matcher);

	void Register(GeometryBatch batch);

	void Unregister(IElementNode node);

	void Stop();

	void Add(ISceneGraphNode node);

	bool TryRemove(ISceneGraphNode node);

	void Refresh();
}
