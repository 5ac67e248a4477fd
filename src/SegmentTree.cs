/// <summary>
/// Bounding tree of segments stored as index pairs into a points array, using edge bounds and
/// distances, with no ray casting. The filling constructor swaps each pair so the smaller index
/// comes first, for example (5,2) is stored as (2,5). Segments wraps the tree's items on first
/// read.
/// </summary>
internal sealed class SegmentTree : BoundingTreeQuery<Size2, EdgeBounds, EdgeDistance, NullRayCast<Size2>>
{
	private IReadOnlyArray<Size2> segments;
	internal readonly Vector3[] points;
	internal IReadOnlyArray<Size2> Segments
	{
		get
		{
			if (segments == null)
			{
				segments = ArrayUtil2<Size2>.Wrap(items, ((ICountedTree)this).Count, null);
			}
			return segments;
		}
	}
	internal SegmentTree(Vector3[] points)
		: base(new EdgeBounds(points), new EdgeDistance(points), default(NullRayCast<Size2>))
	{
		this.points = points;
	}
	internal SegmentTree(Vector3[] points, [ArrayParam] Size2[] segmentList, int count)
		: base(new EdgeBounds(points), new EdgeDistance(points), default(NullRayCast<Size2>))
	{
		this.points = points;
		for (int i = 0; i < count; i++)
		{
			Size2 segment = segmentList[i];
			if (segment.A > segment.B)
			{
				segment = new Size2(segment.B, segment.A);
			}
			Insert(segment);
		}
	}
}
