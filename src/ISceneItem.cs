internal partial interface ISceneItem : Disposable, IDisposableResource, System.IDisposable, StateBase, IHitTest
{
	[Indexed]
	RenderFlags3 Layer { get; }

	bool IsActive4 { get; set; }

	bool NeedsUpdate { get; }

	[Indexed]
	int Order { get; }

	/// <summary>
	/// A long flag set, separate from the indexed Layer flags.
	/// </summary>
	long Flags { get; set; }

	object Tag2 { get; set; }

	/// <summary>
	/// Same point, limit and stamp as ISampler.DistanceTo, but stamp comes first and is required.
	/// </summary>
	double HitDistance(long stamp, Vector3 point, double limit = double.MaxValue);

	void Subscribe(Box bounds, IValueMatcher matcher);

	HitResult Emit(double time, IValueMatcher matcher);

	void Flush();
}
