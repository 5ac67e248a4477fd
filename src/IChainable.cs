/// <summary>
/// A drawable render-options object whose Chain takes a DatasetId and returns an IChainable.
/// </summary>
internal interface IChainable : IRenderOptions, Drawing, Disposable, IDisposableResource, System.IDisposable, IDrawable, IDescribable, IFactory
{
	[Releases, Configure]
	IChainable Chain(DatasetId id);
}
