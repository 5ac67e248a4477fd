/// <summary>
/// A config object exposing indexed Model, Layout, Settings, Renderer, Palette and Cache plus
/// IsReady; IPlaybackSource extends it.
/// </summary>
internal interface IDataSource : Disposable, IDisposableResource, System.IDisposable, ConfigBase
{
	[Indexed]
	IMathModel Model { get; }

	[Indexed]
	ILayerCanvas Layout { get; }

	bool IsReady { get; }

	[Indexed]
	IContext Settings { get; }

	[Indexed]
	MeshTree Renderer { get; }

	[Indexed]
	Triangulator3 Palette { get; }

	[Indexed]
	Mesh Cache { get; }
}
