/// <summary>
/// Base scene item with flags, priority, timestamp and tag.
/// </summary>
internal interface ISceneItem : Disposable, IDisposableResource, System.IDisposable, StateBase, IHitTest
{
	[Indexed]
	RenderFlags3 Registry { get; }

	bool IsEnabled { get; set; }

	bool IsReady { get; }

	[Indexed]
	int Priority { get; }

	long Timestamp { get; set; }

	object Tag { get; set; }

	/// <summary>
	/// limit defaults to double.MaxValue.
	/// </summary>
	double DistanceTo(long stamp, Vector3 point, double limit = double.MaxValue);

	void Subscribe(Box bounds, IValueMatcher matcher);

	HitResult Emit(double time, IValueMatcher matcher);

	void Flush();
}
