/// <summary>
/// Builds an indexed mesh and finds its silhouette edges for a light. Each incoming point is mapped
/// by the current affine transform and merged with exactly equal earlier points. Edges are kept as
/// sorted point-index pairs, each with a counter. Triangles are kept in a canonical vertex rotation
/// so repeats are dropped; each new triangle also gets a unit normal and its three edge indices.
/// Accumulate gives every triangle a facing sign of +1, −1 or 0 toward a directional (W = 0) or
/// positional light and adds it to the counters of its three edges; edges whose counters total zero
/// are listed in VertexIds. ResetBuffers must run before points are added. After Release the add
/// methods do nothing until ResetBuffers runs again.
/// </summary>
internal sealed class AdjacencyBuilder
{
    /// <summary>
    /// Indices into edges whose facing counter summed to zero in the last Accumulate call.
    /// </summary>
    private readonly ArrayList<int> silhouetteEdges;

    /// <summary>
    /// One counter per entry of edges, at the same index. It is zeroed and refilled by each
    /// Accumulate call.
    /// </summary>
    private readonly ArrayList<int> edgeCounts;

    private readonly ArrayList<Size2> edges;

    /// <summary>
    /// For each triangle, the indices of its three edges. The Edge type holds this triple of edge
    /// indices, not vertex indices.
    /// </summary>
    private readonly ArrayList<Edge> triangleEdges;

    private readonly ArrayList<Vector32> normals;

    /// <summary>
    /// Canonical vertex-index triples, one per triangle. Normals, triangleEdges and this list grow
    /// together, so index i refers to the same triangle in all three.
    /// </summary>
    private readonly ArrayList<Edge> triangles;

    private ConfigHashMap<Vector3, int> pointIndex;

    /// <summary>
    /// Applied to every point before it is merged, so changing it affects only points added
    /// afterwards.
    /// </summary>
    private Affine3d transform;

    private readonly ArrayList<Vector3> points;

    private ConfigHashMap<Size2, int> edgeIndex;

    private ConfigHashMap<Edge, int> triangleIndex;

    [Indexed]
    public IReadOnlyArray<int> VertexIds {
        get {
            return silhouetteEdges;
        }
    }

    [Indexed]
    public IReadOnlyArray<Size2> EdgeKeys {
        get {
            return edges;
        }
    }

    public Affine3d PointMapper {
        set {
            transform = value;
        }
    }

    [Indexed]
    public IReadOnlyArray<Vector3> Points {
        get {
            return points;
        }
    }

    public AdjacencyBuilder()
    {
        transform = Affine3d.Identity;
        silhouetteEdges = new ArrayList<int>(12);
        edgeCounts = new ArrayList<int>(12);
        edges = new ArrayList<Size2>(12);
        triangleEdges = new ArrayList<Edge>(12);
        normals = new ArrayList<Vector32>(12);
        triangles = new ArrayList<Edge>(12);
        points = new ArrayList<Vector3>(12);
        ResetBuffers();
    }

    public void ResetBuffers()
    {
        silhouetteEdges.Clear();
        edgeCounts.Clear();
        edges.Clear();
        triangleEdges.Clear();
        normals.Clear();
        triangles.Clear();
        points.Clear();
        // The maps are built anew rather than cleared, which also restores them after Release has
        // set them to null.
        pointIndex = new ConfigHashMap<Vector3, int>(new Equality<Vector3>(DefaultEquality<Vector3>.Default), 12);
        edgeIndex = new ConfigHashMap<Size2, int>(new Equality<Size2>(DefaultEquality<Size2>.Default), 12);
        triangleIndex = new ConfigHashMap<Edge, int>(new Equality<Edge>(DefaultEquality<Edge>.Default), 12);
    }

    public void Accumulate(DoubleVector4 light)
    {
        silhouetteEdges.Clear();
        int edgeCount = edgeCounts.Count;
        int[] counts = edgeCounts.Items;
        // The backing array is gone after Release, so the counters cannot be reset and the call
        // returns with no silhouette edges.
        if (counts == null) {
            return;
        }
        int triangleCount = triangleEdges.Count;
        Edge[] faceEdges = triangleEdges.Items;
        Vector32[] faceNormals = normals.Items;
        Edge[] faces = triangles.Items;
        Vector3[] vertices = points.Items;
        ArrayUtil.Fill(counts, 0, edgeCount);
        if (light.W == 0d) {
            Vector3 direction = Converter.ToVector3(light).Normalized();
            if (direction.IsNaN) {
                return;
            }
            for (int i = 0; i < triangleCount; i++) {
                Vector32 normal = faceNormals[i];
                // A face turned toward the light adds +1 to each of its edges, a face turned away
                // adds −1, and an edge-on face adds 0. An edge shared by one lit face and one
                // unlit face sums to 1 − 1 = 0, while an edge between two lit faces sums to 2.
                int sign = MathUtil.Sign(direction.Dot(normal.X, normal.Y, normal.Z));
                counts[faceEdges[i].A] += sign;
                counts[faceEdges[i].B] += sign;
                counts[faceEdges[i].C] += sign;
            }
        } else {
            // Homogeneous divide. For example, (4, 2, 0, 2) gives the light position (2, 1, 0).
            Vector3 position = Converter.ToVector3(light).Divide(light.W);
            if (position.IsNaN) {
                return;
            }
            for (int i = 0; i < triangleCount; i++) {
                // The direction is taken from the triangle's first canonical vertex. It is NaN
                // when the light sits exactly on that vertex, and that triangle is then left out
                // of every counter.
                Vector3 direction = position.Subtract(vertices[faces[i].A]).Normalized();
                if (!direction.IsNaN) {
                    Vector32 normal = faceNormals[i];
                    int sign = MathUtil.Sign(direction.Dot(normal.X, normal.Y, normal.Z));
                    counts[faceEdges[i].A] += sign;
                    counts[faceEdges[i].B] += sign;
                    counts[faceEdges[i].C] += sign;
                }
            }
        }
        // An edge with no triangles, such as one added only through AddEdge, keeps a counter of 0
        // and is therefore always listed.
        for (int i = 0; i < edgeCount; i++) {
            if (counts[i] == 0) {
                silhouetteEdges.Add(i);
            }
        }
    }

    public void AddEdge(Vector3 start, Vector3 end)
    {
        if (pointIndex == null) {
            return;
        }
        int first = GetPointIndex(transform.TransformPoint(start));
        int second = GetPointIndex(transform.TransformPoint(end));
        // Both ends merged into the same point after transformation, so there is no edge to
        // record.
        if (first == second) {
            return;
        }
        // Registers the edge only. Its counter stays 0 because no triangle refers to it.
        GetEdgeIndex(first, second);
    }

    public void AddTriangle(Vector3 a, Vector3 b, Vector3 c)
    {
        if (pointIndex == null) {
            return;
        }
        Vector3 p0 = transform.TransformPoint(a);
        Vector3 p1 = transform.TransformPoint(b);
        Vector3 p2 = transform.TransformPoint(c);
        int i0 = GetPointIndex(p0);
        int i1 = GetPointIndex(p1);
        int i2 = GetPointIndex(p2);
        // Two corners merged into one point, so the triangle has no area and is dropped before it
        // is registered.
        if (i0 == i1 || i0 == i2 || i1 == i2) {
            return;
        }
        // Only a repeat with the same winding matches. The rotations (1,2,3) and (2,3,1) match
        // each other, but (1,3,2) is a different triangle.
        if (RegisterTriangle(i0, i1, i2)) {
            return;
        }
        // The normal follows the right-hand rule from (p1 − p0) × (p2 − p0). With collinear points
        // the cross product is zero, normalizing gives NaN, and the zero normal stored instead
        // always gives a facing sign of 0.
        Vector3 cross = p1.Subtract(p0);
        cross = cross.Cross(p2.Subtract(p0));
        Vector3 normal = cross.Normalized();
        if (normal.IsNaN) {
            normal = Vector3.Zero;
        }
        normals.Add(Converter.ToVector32(normal));
        int e0 = GetEdgeIndex(i0, i1);
        int e1 = GetEdgeIndex(i1, i2);
        int e2 = GetEdgeIndex(i2, i0);
        triangleEdges.Add(new Edge(e0, e1, e2));
    }

    public void Release()
    {
        silhouetteEdges.Free();
        edgeCounts.Free();
        edges.Free();
        triangleEdges.Free();
        normals.Free();
        triangles.Free();
        points.Free();
        // With the maps null, AddEdge and AddTriangle return at once until ResetBuffers runs
        // again.
        pointIndex = null;
        edgeIndex = null;
        triangleIndex = null;
    }

    public void Flush()
    {
    }

    private int GetEdgeIndex(int a, int b)
    {
        // Ordering the pair makes (5, 2) and (2, 5) the same key, Size2(2, 5), so an edge shared
        // by two triangles with opposite windings is stored once.
        Size2 key = a < b ? new Size2(a, b) : new Size2(b, a);
        int index;
        if ((index = edgeIndex.GetValueOrDefault(key, -1)) < 0) {
            edgeIndex.Set(key, index = edges.Count);
            edges.Add(key);
            // Keeps edgeCounts the same length as edges, which Accumulate relies on when it
            // indexes the counters.
            edgeCounts.Add(0);
        }
        return index;
    }

    private bool RegisterTriangle(int a, int b, int c)
    {
        // Rotates the smallest index to the front while keeping the cyclic order. For (7, 2, 9): b
        // < c and b < a, so the key is (2, 9, 7).
        Edge key = b < c ? (b < a ? new Edge(b, c, a) : new Edge(a, b, c)) : (c < a ? new Edge(c, a, b) : new Edge(a, b, c));
        if (triangleIndex.ContainsKey(key)) {
            return true;
        }
        triangleIndex.Set(key, triangles.Count);
        triangles.Add(key);
        return false;
    }

    private int GetPointIndex(Vector3 point)
    {
        int index;
        // Matching uses exact default equality, so points that differ by rounding stay separate
        // and do not share edges.
        if ((index = pointIndex.GetValueOrDefault(point, -1)) < 0) {
            pointIndex.Set(point, index = points.Count);
            points.Add(point);
        }
        return index;
    }
}
