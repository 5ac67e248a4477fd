internal partial interface ISceneNode : ISceneItem, Disposable, IDisposableResource, System.IDisposable, StateBase, IHitTest, ITicked
{
	/// <summary>
	/// Counterpart of ISceneGraphNode.Create: returns an ISceneLayer for a graph node.
	/// </summary>
	[Configure]
	ISceneLayer Create(ISceneGraphNode node);

	void Attach(IDocumentSession session);

	void Reset();
}
