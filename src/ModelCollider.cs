internal sealed partial class ModelCollider : SerializableBase, ICollisionShape, IMeasureCalculator, IMeasureSource
{
	/// <summary>
	/// Set either by the building constructor from weighted samples or by Decode; the trees do not
	/// change it.
	/// </summary>
	private Bounds32 bounds;
	/// <summary>
	/// Each tree is optional and is null when the collider has no primitives of that kind; when the
	/// constructor builds them, all three index into one shared points array.
	/// </summary>
	private SegmentTree segments;
	private Vector3 center;
	private IndexTree indices;
	private Bounds3 extent;
	private TriangleTree triangles;
	public Bounds32 Transform
	{
		get
		{
			return bounds;
		}
	}
	public bool IsTransformed
	{
		get
		{
			return !bounds.IsEmpty;
		}
	}
	public IReadOnlyArray<Size2> Segments
	{
		get
		{
			// Returns null rather than an empty list when there is no segment tree; Indices and
			// Triangles behave the same way.
			if (segments != null)
			{
				return segments.Segments;
			}
			return null;
		}
	}
	public Vector3 Center
	{
		get
		{
			return center;
		}
	}
	public IReadOnlyArray<int> Indices
	{
		get
		{
			if (indices != null)
			{
				return indices.Indices;
			}
			return null;
		}
	}
	public Bounds3 Extent
	{
		get
		{
			return extent;
		}
	}
	public IReadOnlyArray<Edge> Triangles
	{
		get
		{
			if (triangles != null)
			{
				return triangles.Triangles;
			}
			return null;
		}
	}
	public double GetRange(Box box, out Interval range)
	{
		// Starting at -1 means a collider with no trees reports -1 and an empty interval, the same
		// miss value ColliderPartBase uses.
		range = Interval.Empty;
		double result = -1;
		if (segments != null)
		{
			// The result is the farthest any stored point lies from the box point at its
			// projection, and the interval covers all the projections.
			result = AccumulateRange(segments.points, box, result, ref range);
		}
		if (indices != null)
		{
			result = AccumulateRange(indices.points, box, result, ref range);
		}
		if (triangles != null)
		{
			result = AccumulateRange(triangles.points, box, result, ref range);
		}
		return result;
	}
	public override ISerializable Decode(int version, BinaryStream2 stream)
	{
		// The mask bits mirror Encode: 1 for segments, 2 for points, 4 for triangles. The reads
		// must keep Encode's order: mask, bounds, center, extent, then each present tree's points
		// followed by its tree data.
		int mask = (int)ArrayUtil.ReadLong(stream);
		bounds = Bounds32.Format.Read(stream);
		center = Vector3.Format.Read(stream);
		extent = Bounds3.Format.Read(stream);
		if ((mask & 1) != 0)
		{
			segments = new SegmentTree(Vector3.Format.ReadArray(stream, false));
			segments.Deserialize(stream, Size2.Format);
		}
		else
		{
			// A missing tree is set to null so a reused instance keeps nothing from an earlier
			// decode.
			segments = null;
		}
		if ((mask & 2) != 0)
		{
			indices = new IndexTree(Vector3.Format.ReadArray(stream, false));
			indices.Deserialize(stream, ShapeFormat.Int);
		}
		else
		{
			indices = null;
		}
		if ((mask & 4) != 0)
		{
			triangles = new TriangleTree(Vector3.Format.ReadArray(stream, false));
			triangles.Deserialize(stream, Edge.Format);
		}
		else
		{
			triangles = null;
		}
		return base.Decode(version, stream);
	}
	public double SweepDistance(Vector3 point, double maxDistance = double.MaxValue, double minDistance = 0)
	{
		// Points, segments and triangles are searched in turn, each only while the window is still
		// open, and each can only lower maxDistance.
		if (maxDistance > minDistance && indices != null)
		{
			maxDistance = indices.Cost(0, point, maxDistance);
		}
		if (maxDistance > minDistance && segments != null)
		{
			maxDistance = segments.Cost(0, point, maxDistance);
		}
		if (maxDistance > minDistance && triangles != null)
		{
			maxDistance = triangles.Cost(0, point, maxDistance);
		}
		return MathUtil.Max(minDistance, maxDistance);
	}
	public double SweepCollider(IMeasureCalculator target, Affine3d transform, double maxDistance = double.MaxValue, double minDistance = 0, double margin = 0, IPathCommands path = null)
	{
		// Only another ModelCollider is swept; any other target reports no hit by returning
		// maxDistance.
		if (!(target is ModelCollider other))
		{
			return maxDistance;
		}
		// Every pair of own and other primitive kinds is tested. Each test runs only while
		// maxDistance is above minDistance and can only lower it.
		if (indices != null)
		{
			if (maxDistance > minDistance && other.indices != null)
			{
				maxDistance = MathUtil.Min(maxDistance, new TreeIntersectionWalker<IndexTree, IndexTree, int, int, Bounds32, Vector3, TreeNodeAccess, PointPointDistance, DistanceAccumulator, Affine3d, double>(indices, other.indices, new PointPointDistance(indices.points, other.indices.points), transform, minDistance, margin, path).Intersect(maxDistance, 0, 0));
			}
			if (maxDistance > minDistance && other.segments != null)
			{
				// For point against segment, point against triangle and segment against triangle,
				// the walker runs from the other collider's tree with the inverted transform.
				// Distances are then in the other collider's space: the window and margin go
				// through ScaleLength, and the hit comes back through UnscaleLength.
				double localMin = transform.ScaleLength(minDistance);
				// localMax stays at least one ulp above localMin so the window is not empty;
				// double.MaxValue passes through unchanged.
				double localMax = (maxDistance == double.MaxValue) ? double.MaxValue : MathUtil.Max(transform.ScaleLength(maxDistance), localMin + MathUtil.Ulp(localMin));
				double localMargin = transform.ScaleLength(margin);
				double hit = new TreeIntersectionWalker<SegmentTree, IndexTree, Size2, int, Bounds32, Vector3, TreeNodeAccess, SegmentPointDistance, DistanceAccumulator, Affine3d, double>(other.segments, indices, new SegmentPointDistance(other.segments.points, indices.points), transform.Inverted, localMin, localMargin, path).Intersect(localMax, 0, 0);
				// A hit at or below the window's start ends the whole sweep at minDistance; a
				// closer hit is clamped between minDistance and one ulp under the current
				// maxDistance.
				if (hit <= localMin)
				{
					return minDistance;
				}
				if (hit < localMax)
				{
					maxDistance = MathUtil.Clamp(transform.UnscaleLength(hit), minDistance, maxDistance - MathUtil.Ulp(maxDistance));
				}
			}
			if (maxDistance > minDistance && other.triangles != null)
			{
				double localMin = transform.ScaleLength(minDistance);
				double localMax = (maxDistance == double.MaxValue) ? double.MaxValue : MathUtil.Max(transform.ScaleLength(maxDistance), localMin + MathUtil.Ulp(localMin));
				double localMargin = transform.ScaleLength(margin);
				double hit = new TreeIntersectionWalker<TriangleTree, IndexTree, Edge, int, Bounds32, Vector3, TreeNodeAccess, TrianglePointDistance, DistanceAccumulator, Affine3d, double>(other.triangles, indices, new TrianglePointDistance(other.triangles.points, indices.points), transform.Inverted, localMin, localMargin, path).Intersect(localMax, 0, 0);
				if (hit <= localMin)
				{
					return minDistance;
				}
				if (hit < localMax)
				{
					maxDistance = MathUtil.Clamp(transform.UnscaleLength(hit), minDistance, maxDistance - MathUtil.Ulp(maxDistance));
				}
			}
		}
		if (segments != null)
		{
			if (maxDistance > minDistance && other.indices != null)
			{
				// Here this collider's tree leads with the transform as given, so no length
				// conversion is needed.
				maxDistance = MathUtil.Min(maxDistance, new TreeIntersectionWalker<SegmentTree, IndexTree, Size2, int, Bounds32, Vector3, TreeNodeAccess, SegmentPointDistance, DistanceAccumulator, Affine3d, double>(segments, other.indices, new SegmentPointDistance(segments.points, other.indices.points), transform, minDistance, margin, path).Intersect(maxDistance, 0, 0));
			}
			if (maxDistance > minDistance && other.segments != null)
			{
				maxDistance = MathUtil.Min(maxDistance, new TreeIntersectionWalker<SegmentTree, SegmentTree, Size2, Size2, Bounds32, Vector3, TreeNodeAccess, SegmentSegmentDistance, DistanceAccumulator, Affine3d, double>(segments, other.segments, new SegmentSegmentDistance(segments.points, other.segments.points), transform, minDistance, margin, path).Intersect(maxDistance, 0, 0));
			}
			if (maxDistance > minDistance && other.triangles != null)
			{
				double localMin = transform.ScaleLength(minDistance);
				double localMax = (maxDistance == double.MaxValue) ? double.MaxValue : MathUtil.Max(transform.ScaleLength(maxDistance), localMin + MathUtil.Ulp(localMin));
				double localMargin = transform.ScaleLength(margin);
				double hit = new TreeIntersectionWalker<TriangleTree, SegmentTree, Edge, Size2, Bounds32, Vector3, TreeNodeAccess, TriangleSegmentDistance, DistanceAccumulator, Affine3d, double>(other.triangles, segments, new TriangleSegmentDistance(other.triangles.points, segments.points), transform.Inverted, localMin, localMargin, path).Intersect(localMax, 0, 0);
				if (hit <= localMin)
				{
					return minDistance;
				}
				if (hit < localMax)
				{
					maxDistance = MathUtil.Clamp(transform.UnscaleLength(hit), minDistance, maxDistance - MathUtil.Ulp(maxDistance));
				}
			}
		}
		if (triangles != null)
		{
			if (maxDistance > minDistance && other.indices != null)
			{
				maxDistance = MathUtil.Min(maxDistance, new TreeIntersectionWalker<TriangleTree, IndexTree, Edge, int, Bounds32, Vector3, TreeNodeAccess, TrianglePointDistance, DistanceAccumulator, Affine3d, double>(triangles, other.indices, new TrianglePointDistance(triangles.points, other.indices.points), transform, minDistance, margin, path).Intersect(maxDistance, 0, 0));
			}
			if (maxDistance > minDistance && other.segments != null)
			{
				maxDistance = MathUtil.Min(maxDistance, new TreeIntersectionWalker<TriangleTree, SegmentTree, Edge, Size2, Bounds32, Vector3, TreeNodeAccess, TriangleSegmentDistance, DistanceAccumulator, Affine3d, double>(triangles, other.segments, new TriangleSegmentDistance(triangles.points, other.segments.points), transform, minDistance, margin, path).Intersect(maxDistance, 0, 0));
			}
			if (maxDistance > minDistance && other.triangles != null)
			{
				maxDistance = MathUtil.Min(maxDistance, new TreeIntersectionWalker<TriangleTree, TriangleTree, Edge, Edge, Bounds32, Vector3, TreeNodeAccess, TriangleTriangleDistance, DistanceAccumulator, Affine3d, double>(triangles, other.triangles, new TriangleTriangleDistance(triangles.points, other.triangles.points), transform, minDistance, margin, path).Intersect(maxDistance, 0, 0));
			}
		}
		return MathUtil.Max(minDistance, maxDistance);
	}
	public Boundaries<Bounds32> GetTransforms(int kind = 0)
	{
		// Kinds 3, 2 and 1 ask for triangles, segments and points; kind 0 takes the first tree
		// present in that order. A requested kind with no tree, or any other kind, yields the
		// default value. For example, kind 0 with only segments and points present gives
		// segments.TreeBounds.
		if (kind == 3 || kind == 0 && triangles != null)
		{
			if (triangles != null)
			{
				return triangles.TreeBounds;
			}
			return default(Boundaries<Bounds32>);
		}
		if (kind == 2 || kind == 0 && segments != null)
		{
			if (segments != null)
			{
				return segments.TreeBounds;
			}
			return default(Boundaries<Bounds32>);
		}
		if (kind == 1 || kind == 0 && indices != null)
		{
			if (indices != null)
			{
				return indices.TreeBounds;
			}
			return default(Boundaries<Bounds32>);
		}
		return default(Boundaries<Bounds32>);
	}
	public ISerializable Source()
	{
		return this;
	}
	public override void Encode(int version, BinaryStream2 stream)
	{
		// A bit is set for each present tree, and the bits must match what Decode tests.
		int mask = 0;
		if (segments != null)
		{
			mask |= 1;
		}
		if (indices != null)
		{
			mask |= 2;
		}
		if (triangles != null)
		{
			mask |= 4;
		}
		ArrayUtil.WriteLong(stream, (long)mask);
		Bounds32.Format.Write(stream, bounds);
		Vector3.Format.Write(stream, center);
		Bounds3.Format.Write(stream, extent);
		if (segments != null)
		{
			// Each present tree writes its own points array, so trees that shared one array are
			// read back by Decode with separate arrays.
			Vector3.Format.WriteArray(stream, segments.points, false);
			segments.Serialize(stream, Size2.Format);
		}
		if (indices != null)
		{
			Vector3.Format.WriteArray(stream, indices.points, false);
			indices.Serialize(stream, ShapeFormat.Int);
		}
		if (triangles != null)
		{
			Vector3.Format.WriteArray(stream, triangles.points, false);
			triangles.Serialize(stream, Edge.Format);
		}
	}
	public IReadOnlyArray<Vector3> GetPoints(int kind = 0)
	{
		// Uses the same kind selection as GetTransforms. When the constructor built the trees they
		// share one points array, so any present kind returns the same points.
		if (triangles != null && (kind == 3 || kind == 0))
		{
			return ArrayUtil2<Vector3>.Wrap(triangles.points, -1, null);
		}
		if (segments != null && (kind == 2 || kind == 0))
		{
			return ArrayUtil2<Vector3>.Wrap(segments.points, -1, null);
		}
		if (indices != null && (kind == 1 || kind == 0))
		{
			return ArrayUtil2<Vector3>.Wrap(indices.points, -1, null);
		}
		// Returns an empty list, not null, when no kind matches.
		return new ArrayList<Vector3>(12);
	}
	/// <summary>
	/// Leaves every field at its default for Decode to fill.
	/// </summary>
	[Constructor]
	public ModelCollider()
		: base(TypeInfo)
	{
	}
	/// <summary>
	/// Builds the collider from the members' mesh ranges. Every member with a type adds weighted
	/// samples, using positions rounded by RoundToSingle: each triangle vertex is weighted by the
	/// triangle's area, each segment end by its length, and each point by 1. These samples give
	/// bounds, center and extent. When buildTrees is set, each member's primitives are also
	/// remapped into one shared points array, and the trees are built from it.
	/// </summary>
	internal ModelCollider(MeshSource source, IReadOnlyList<IMemberSymbol> members, bool buildTrees)
		: base(TypeInfo)
	{
		ArrayList<Vector3> points = null;
		ConfigHashMap<int, int> remap = null;
		ArrayList<int> usedVertices = null;
		ArrayList<int> pointIndices = null;
		ArrayList<Size2> segmentList = null;
		ArrayList<Edge> triangleList = null;
		WeightedColorSet samples = new WeightedColorSet();
		for (int i = 0; i < members.Length; i++)
		{
			IMemberSymbol member = members.GetAt(i);
			ITypeRef type = member.Type;
			if (type != null)
			{
				PrimitiveRange range = member.Range;
				// Indexed ranges read their primitives through the source's index map for the
				// type; other ranges pass null.
				int[] map = range.Indexed ? source.GetIndexMap(type) : null;
				DoubleVec3 positions = (DoubleVec3)source.GetMesh(type).GetAttribute(VertexAttribute.Position);
				Edge[] meshTriangles = range.GetTriangles(map);
				if (meshTriangles != null)
				{
					foreach (Edge triangle in meshTriangles)
					{
						Vector3 p0 = RoundToSingle(positions.GetVector(triangle.A));
						Vector3 p1 = RoundToSingle(positions.GetVector(triangle.B));
						Vector3 p2 = RoundToSingle(positions.GetVector(triangle.C));
						double area = GeometryUtil.TriangleArea(p0.X, p0.Y, p0.Z, p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z);
						samples.AddSample(p0, area);
						samples.AddSample(p1, area);
						samples.AddSample(p2, area);
					}
				}
				Size2[] meshSegments = range.GetLineSegments(map);
				if (meshSegments != null)
				{
					foreach (Size2 segment in meshSegments)
					{
						Vector3 p0 = RoundToSingle(positions.GetVector(segment.A));
						Vector3 p1 = RoundToSingle(positions.GetVector(segment.B));
						Vector3 delta = p0.Subtract(p1);
						double length = delta.Length;
						samples.AddSample(p0, length);
						samples.AddSample(p1, length);
					}
				}
				int[] meshPoints = range.GetPointIndices(map);
				if (meshPoints != null)
				{
					foreach (int index in meshPoints)
					{
						samples.AddSample(RoundToSingle(positions.GetVector(index)), 1);
					}
				}
				if (buildTrees)
				{
					// remap and usedVertices are created once and cleared per member, so each
					// member gets its own block of points. For example, member one uses vertices 7
					// and 3, which become 0 and 1 at offset 0. Member two uses vertex 7 again,
					// which gets local 0 at offset 2, a second copy at index 2.
					if (remap == null)
					{
						remap = new ConfigHashMap<int, int>(ArrayUtil.IntHash, ArrayUtil.IntEquals, 12);
					}
					else
					{
						remap.Clear();
					}
					if (usedVertices == null)
					{
						usedVertices = new ArrayList<int>(12);
					}
					else
					{
						usedVertices.Clear();
					}
					// The offset is the point count before this member's vertices are appended
					// below, which happens only after all its primitives are remapped.
					int offset = (points == null) ? 0 : points.Count;
					if (meshTriangles != null)
					{
						if (triangleList == null)
						{
							triangleList = new ArrayList<Edge>(12);
						}
						foreach (Edge triangle in meshTriangles)
						{
							triangleList.Add(new Edge(Remap(remap, usedVertices, triangle.A), Remap(remap, usedVertices, triangle.B), Remap(remap, usedVertices, triangle.C)).Offset(offset, offset, offset));
						}
					}
					if (meshSegments != null)
					{
						if (segmentList == null)
						{
							segmentList = new ArrayList<Size2>(12);
						}
						foreach (Size2 segment in meshSegments)
						{
							segmentList.Add(new Size2(Remap(remap, usedVertices, segment.A), Remap(remap, usedVertices, segment.B)).Offset(offset, offset));
						}
					}
					if (meshPoints != null)
					{
						if (pointIndices == null)
						{
							pointIndices = new ArrayList<int>(12);
						}
						foreach (int index in meshPoints)
						{
							pointIndices.Add(Remap(remap, usedVertices, index) + offset);
						}
					}
					if (usedVertices.Count > 0)
					{
						if (points == null)
						{
							points = new ArrayList<Vector3>(12);
						}
						for (int j = 0; j < usedVertices.Count; j++)
						{
							// Tree points keep the raw positions; only the samples use the rounded
							// values.
							points.Add(positions.GetVector(usedVertices.GetAt(j)));
						}
					}
				}
			}
		}
		// With no member vertices the points array is null, and a tree is built only for a kind
		// whose list was started.
		Vector3[] allPoints = (points == null) ? null : points.ToArray();
		IndexTree indexTree = (pointIndices == null) ? null : new IndexTree(allPoints, pointIndices.Buffer, pointIndices.Count);
		SegmentTree segmentTree = (segmentList == null) ? null : new SegmentTree(allPoints, segmentList.Buffer, segmentList.Count);
		TriangleTree triangleTree = (triangleList == null) ? null : new TriangleTree(allPoints, triangleList.Buffer, triangleList.Count);
		indices = indexTree;
		segments = segmentTree;
		triangles = triangleTree;
		// Computed from the samples whether or not trees were built.
		bounds = samples.GetTransform();
		center = samples.GetCentroid();
		extent = samples.GetBoundingSphere();
	}
	[HotPath]
	private static Vector3 RoundToSingle(Vector3 point)
	{
		return new Vector3(RoundToSingle(point.X), RoundToSingle(point.Y), RoundToSingle(point.Z));
	}
	/// <summary>
	/// Widens range by each point's projection onto box, and returns the larger of result and the
	/// farthest distance from a point to the box point at its projection.
	/// </summary>
	[HotPath]
	private static double AccumulateRange(Vector3[] points, Box box, double result, ref Interval range)
	{
		foreach (Vector3 point in points)
		{
			double position;
			range = range.Include(position = box.Project(point));
			double current = result;
			Vector3 offset = box.PointAt(position);
			offset = offset.Subtract(point);
			result = MathUtil.Max(current, offset.Length);
		}
		return result;
	}
	/// <summary>
	/// The float cast keeps single precision. The remainder added back is under half a float step
	/// and the sum is computed on floats, so the value ends at float precision; for example, 0.1
	/// yields about 0.100000001490116.
	/// </summary>
	[HotPath]
	private static double RoundToSingle(double value)
	{
		float single = (float)value;
		return single + (float)(value - single);
	}
	/// <summary>
	/// Maps a mesh vertex to its index in usedVertices, appending the vertex on first use; -1 marks
	/// an unseen vertex because real indices start at 0.
	/// </summary>
	[HotPath]
	private static int Remap(ConfigHashMap<int, int> remap, ArrayList<int> usedVertices, int vertex)
	{
		int index;
		if ((index = remap.GetOrDefault(vertex, -1)) < 0)
		{
			index = usedVertices.Count;
			remap.Set(vertex, index);
			usedVertices.Add(vertex);
		}
		return index;
	}
	/// <summary>
	/// Format registration passed to the base class by both constructors.
	/// </summary>
	public static readonly ReadContext TypeInfo = new ComponentFormatOf<ModelCollider>("ModelCollider_Parts", 145);
}
