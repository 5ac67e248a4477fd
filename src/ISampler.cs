/// <summary>
/// Resolves a query builder for a listener; DistanceTo defaults limit to MaxValue and stamp to -1.
/// </summary>
internal interface ISampler
{
	IQueryBuilder Resolve(IChangeListener listener);

	double DistanceTo(Vector3 point, double limit = double.MaxValue, long stamp = -1L);
}
