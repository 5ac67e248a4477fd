/// <summary>
/// A scene-graph node with an indexed Timeline and Track, plus hot-path members for measuring,
/// evaluating, interpolating and building boxes.
/// </summary>
internal interface IAnimatedNode : ISceneGraphNode, Disposable, IDisposableResource, System.IDisposable, ITicked, ISampler
{
	[Indexed]
	CameraState2 Timeline { get; }

	[Indexed]
	IMathOpsExt Track { get; }

	[HotPath]
	double Measure(Vector3 point);

	[HotPath]
	double Measure();

	[HotPath]
	Point2 Compute();

	[HotPath]
	double Evaluate();

	[HotPath]
	double Lerp(double from, double to, bool clamp);

	/// <summary>
	/// The four Build overloads differ only in how the size is given: Size2, ints, Vector2f or
	/// floats.
	/// </summary>
	[HotPath]
	Box Build(Size2 size);

	[HotPath]
	Box Build(int width, int height);

	[HotPath]
	Box Build(Vector2f size);

	[HotPath]
	Box Build(float width, float height);
}
