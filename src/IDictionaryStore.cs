/// <summary>
/// Store bound to a dataset id with a name registry; Register is marked Synchronized.
/// </summary>
internal interface IDictionaryStore : IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory, ErrorContext
{
	DatasetId Document { get; }

	INameLookup Registry { get; }

	[Synchronized]
	void Register(INameLookup lookup);

	void Subscribe(DatasetFileCache cache);

	/// <summary>True while no changes wait to be flushed (see ResourceCache.WaitFor).</summary>
	bool IsIdle { get; }
}
