internal partial interface ISceneGraphNode : Disposable, IDisposableResource, System.IDisposable, ITicked, ISampler
{
	Rect Content { get; set; }

	[Indexed]
	IReadOnlyArray<ISceneLayer> Children { get; }

	/// <summary>
	/// A single settable layer with resources, alongside the indexed Children list.
	/// </summary>
	ISceneLayerWithResources Child { get; set; }

	[Indexed]
	GeocentricTransform Canvas { get; }

	bool IsActive { get; }

	SampleHandler Mode { get; set; }

	[Indexed]
	RenderQueue Metadata { get; }

	/// <summary>
	/// layer is borrowed; activate defaults to false.
	/// </summary>
	void Insert([Borrowed] ISceneLayer layer, bool activate = false);

	void Remove(ISceneLayer layer);

	void Draw(IComparableKey key);

	void Clear();

	/// <summary>
	/// Mirrors ISceneNode.Create, which returns an ISceneLayer for a graph node.
	/// </summary>
	ISceneLayer Create(ISceneNode node);
}
