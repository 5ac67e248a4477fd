/// <summary>
/// Bounding tree of triangles stored as three indices into a points array, with bounds, distance
/// and ray-cast helpers built on that same array. The filling constructor rotates each triangle so
/// a strictly smallest index comes first while keeping the cyclic order, for example (4,1,7)
/// becomes (1,7,4). Triangles wraps the items on first read.
/// </summary>
internal sealed class TriangleTree : BoundingTreeQuery<Edge, TriangleBounds, TriangleDistance, TriangleRayCast>
{
	private IReadOnlyArray<Edge> triangles;
	internal readonly Vector3[] points;
	internal IReadOnlyArray<Edge> Triangles
	{
		get
		{
			if (triangles == null)
			{
				triangles = ArrayUtil2<Edge>.Wrap(items, ((ICountedTree)this).Count, null);
			}
			return triangles;
		}
	}
	internal TriangleTree(Vector3[] points)
		: base(new TriangleBounds(points), new TriangleDistance(points), new TriangleRayCast(points))
	{
		this.points = points;
	}
	internal TriangleTree(Vector3[] points, [ArrayParam] Edge[] triangleList, int count)
		: base(new TriangleBounds(points), new TriangleDistance(points), new TriangleRayCast(points))
	{
		this.points = points;
		for (int i = 0; i < count; i++)
		{
			Edge triangle = triangleList[i];
			if (triangle.B < triangle.A && triangle.B < triangle.C)
			{
				triangle = new Edge(triangle.B, triangle.C, triangle.A);
			}
			else if (triangle.C < triangle.A && triangle.C < triangle.B)
			{
				triangle = new Edge(triangle.C, triangle.A, triangle.B);
			}
			Insert(triangle);
		}
	}
}
