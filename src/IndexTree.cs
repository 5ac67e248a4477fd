/// <summary>
/// Bounding tree over indices into a points array, using point bounds and point distances, with no
/// ray casting. The filling constructor inserts the first count entries of pointIndices. Indices
/// wraps the tree's items on first read and reuses that wrapper afterwards.
/// </summary>
internal sealed class IndexTree : BoundingTreeQuery<int, PointBounds, PointDistance, NullRayCast<int>>
{
	private IReadOnlyArray<int> indices;
	internal readonly Vector3[] points;
	internal IReadOnlyArray<int> Indices
	{
		get
		{
			if (indices == null)
			{
				indices = ArrayUtil2<int>.Wrap(items, ((ICountedTree)this).Count, null);
			}
			return indices;
		}
	}
	internal IndexTree(Vector3[] points)
		: base(new PointBounds(points), new PointDistance(points), default(NullRayCast<int>))
	{
		this.points = points;
	}
	internal IndexTree(Vector3[] points, [ArrayParam] int[] pointIndices, int count)
		: base(new PointBounds(points), new PointDistance(points), default(NullRayCast<int>))
	{
		this.points = points;
		for (int i = 0; i < count; i++)
		{
			((SpatialTreeBase<int, Bounds32, Vector3, PointBounds, BoxBoundsOps, PointDistance>)this).Insert(pointIndices[i]);
		}
	}
}
