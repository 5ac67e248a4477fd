internal partial interface IDocumentNode : Disposable, IDisposableResource, System.IDisposable, IHitTest, IRenderEvents, IRunnable, IStartable, IMarker, IChangeSource, IDispatcher, StateBase, IFactory, IBindable, IFlagSetter, IHandler, IAudioObserver, IContentHolder, INamedItem2, IPropertyBag
{
	Rect Data { get; }

	ISliceSource Binding { get; set; }

	/// <summary>
	/// The same ChangeKind property that ISceneLayerWithResources exposes.
	/// </summary>
	ChangeKind Resources { get; }

	FilePath Location { get; set; }

	[Exposed]
	bool Validate();

	/// <summary>
	/// ItemFilter is a predicate over ColorBuffer values.
	/// </summary>
	void Connect(ItemFilter filter);

	/// <summary>
	/// name defaults to null, as pattern does in Matches.
	/// </summary>
	bool Contains(string name = null);

	bool Matches(string pattern = null);
}
