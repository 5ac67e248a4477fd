internal partial interface IDocumentSession : IDocumentStore, Disposable, IDisposableResource, System.IDisposable, IDrawSession, ICanvasProvider, ISampler
{
	/// <summary>
	/// A DatasetFileCache, the type a ContextCallback returns for a FileHandle.
	/// </summary>
	[Indexed]
	DatasetFileCache Callback { get; }

	[Indexed]
	IReadOnlyArray<ISceneNode> Children { get; }

	[Indexed]
	GeocentricTransform Frame { get; }

	/// <summary>
	/// Metrics and Stats are both RenderBatch values.
	/// </summary>
	[Indexed]
	RenderBatch Metrics { get; }

	[Indexed]
	VerticalRange Layer { get; }

	[Indexed]
	IMathModel Model { get; }

	[Indexed]
	ILayerCanvas Canvas { get; }

	[Indexed]
	IPointEvaluator Evaluator { get; }

	[Indexed]
	RenderBatch Stats { get; }

	[Indexed]
	ICalculator Palette { get; }

	long Revision { get; set; }

	/// <summary>
	/// IndexOfName and FindName both map a name to an int.
	/// </summary>
	int IndexOfName(string name);

	int FindName(string name);

	void Begin();

	void End();

	void Flush();

	[HotPath]
	double Measure(Vector3 point);

	void Draw(IComparableKey key);

	[HotPath]
	double Distance(Vector3 from, Vector3 to);

	[HotPath]
	double Angle(Vector3 from, Vector3 to);

	/// <summary>
	/// Transform and Project both yield an Affine3d.
	/// </summary>
	[HotPath]
	Affine3d Transform(GeoPosition position, Vector3 offset);

	/// <summary>
	/// height defaults to 0 and normalize to true.
	/// </summary>
	[HotPath]
	Affine3d Project(LatLon location, IPlacement options, double height = 0d, bool normalize = true);
}
