/// <summary>
/// Distance from a point to an edge between two vertices.
/// </summary>
[Tag]
[Flag]
[Inline]
internal struct EdgeDistance : IValueEvaluator<Size2, Vector3>
{
    private readonly Vector3[] vertices;

    public EdgeDistance(Vector3[] vertices)
    {
        this.vertices = vertices;
    }

    [HotPath]
    public double Evaluate(Vector3 point, double maxDistance, Size2 edge)
    {
        // Width and Height index the two vertices, and both are shifted so that the query point is
        // the origin.
        return GeometryUtil.SegmentDistance(vertices[edge.Width].Subtract(point), vertices[edge.Height].Subtract(point));
    }

    [HotPath]
    public double Distance(Vector3 point, double maxDistance, Size2 edge, out Edge hit, out Vector3 weights)
    {
        // No hit data is produced, so a winning edge sets hit to Edge.None and weights to zero.
        hit = Edge.None;
        weights = Vector3.Zero;
        return Evaluate(point, maxDistance, edge);
    }
}

/// <summary>
/// Places edges in the octree boxes.
/// </summary>
internal sealed class EdgeBounds : IValueComparer<Size2, Bounds32>
{
    /// <summary>
    /// bounds, length and segment are filled by IsValid for one edge and read by Compare. IsValid
    /// must therefore run for an edge before Compare is called with it.
    /// </summary>
    private Bounds32 bounds;
    private double length;
    private Box segment;
    private readonly Vector3[] vertices;

    public EdgeBounds(Vector3[] vertices)
    {
        this.vertices = vertices;
        bounds = Bounds32.Inverted;
        segment = Box.Empty;
        length = 0d;
    }

    public Bounds32 Convert(Size2 edge)
    {
        return Bounds32.FromCorners(vertices[edge.Width], vertices[edge.Height]);
    }

    /// <summary>
    /// Compare returns -1 when the edge misses the box, 1 when both ends are inside, 0 when exactly
    /// one end is inside or the edge crosses without covering, and 2 when it crosses and its bounds
    /// span the box on some axis.
    /// </summary>
    public int Compare(Size2 edge, Bounds32 box)
    {
        // This is a cheap overlap test of the cached bounds against the box, axis by axis.
        if (bounds.MinX > box.MaxX || bounds.MaxX < box.MinX)
            return -1;
        if (bounds.MinY > box.MaxY || bounds.MaxY < box.MinY)
            return -1;
        if (bounds.MinZ > box.MaxZ || bounds.MaxZ < box.MinZ)
            return -1;

        bool firstInside = box.Contains(vertices[edge.Width]);
        bool secondInside = box.Contains(vertices[edge.Height]);
        // A split between inside and outside ends the test at 0.
        if (firstInside != secondInside)
            return 0;
        if (firstInside)
            return 1;

        // covers is true when the edge's bounds reach both faces of the box along at least one
        // axis.
        bool covers = (bounds.MinX <= box.MinX && bounds.MaxX >= box.MaxX)
            || (bounds.MinY <= box.MinY && bounds.MaxY >= box.MaxY)
            || (bounds.MinZ <= box.MinZ && bounds.MaxZ >= box.MaxZ);

        // With both ends outside, box.Intersects on the cached segment and length decides whether
        // the edge passes through.
        if (!box.Intersects(segment, length))
            return -1;
        return covers ? 2 : 0;
    }

    public bool IsLess(Size2 left, Size2 right)
    {
        // IsLess is true only for equal edges, and IsGreater below is always false.
        return left.Equals(right);
    }

    public bool IsGreater(Size2 left, Size2 right)
    {
        return false;
    }

    public bool IsValid(Size2 edge)
    {
        // The cached state is overwritten even when the segment turns out degenerate, in which
        // case false is returned.
        length = Box.FromSegment(vertices[edge.Width], vertices[edge.Height], out segment);
        bounds = Convert(edge);
        return !segment.IsDegenerate;
    }
}

/// <summary>
/// Distance from a point to another point.
/// </summary>
[Tag]
[Flag]
[Inline]
internal struct PointDistance : IValueEvaluator<int, Vector3>
{
    private readonly Vector3[] points;

    public PointDistance(Vector3[] points)
    {
        this.points = points;
    }

    [HotPath]
    public double Evaluate(Vector3 point, double maxDistance, int index)
    {
        // This is the straight-line distance, without a cap from maxDistance.
        return point.Subtract(points[index]).Length;
    }

    [HotPath]
    public double Distance(Vector3 point, double maxDistance, int index, out Edge hit, out Vector3 weights)
    {
        // Hits carry no data for points.
        hit = Edge.None;
        weights = Vector3.Zero;
        return Evaluate(point, maxDistance, index);
    }
}

/// <summary>
/// Places points in the octree boxes.
/// </summary>
internal sealed class PointBounds : IValueComparer<int, Bounds32>
{
    private readonly Vector3[] points;

    public PointBounds(Vector3[] points)
    {
        this.points = points;
    }

    public Bounds32 Convert(int index)
    {
        Vector3 point = points[index];
        return Bounds32.FromCorners(point, point);
    }

    /// <summary>
    /// Only 1 or -1 is returned, so a point goes solely into boxes that contain it.
    /// </summary>
    public int Compare(int index, Bounds32 box)
    {
        if (!box.Contains(points[index]))
            return -1;
        return 1;
    }

    public bool IsLess(int left, int right)
    {
        return left == right;
    }

    public bool IsGreater(int left, int right)
    {
        return false;
    }

    public bool IsValid(int index)
    {
        // Compare reads no cached state, so nothing has to be prepared first.
        return true;
    }
}

/// <summary>
/// Distance from a point to a triangle.
/// </summary>
[Tag]
[Flag]
[Inline]
internal struct TriangleDistance : IValueEvaluator<Edge, Vector3>
{
    private readonly Vector3[] vertices;

    public TriangleDistance(Vector3[] vertices)
    {
        this.vertices = vertices;
    }

    [HotPath]
    public double Evaluate(Vector3 point, double maxDistance, Edge triangle)
    {
        // The triangle's three fields V0, V1 and V2 index its vertices.
        return GeometryUtil.TriangleDistance(point, vertices[triangle.V0], vertices[triangle.V1], vertices[triangle.V2]);
    }

    [HotPath]
    public double Distance(Vector3 point, double maxDistance, Edge triangle, out Edge hit, out Vector3 weights)
    {
        hit = Edge.None;
        weights = Vector3.Zero;
        return Evaluate(point, maxDistance, triangle);
    }
}

/// <summary>
/// Places triangles in the octree boxes.
/// </summary>
internal sealed class TriangleBounds : IValueComparer<Edge, Bounds32>
{
    /// <summary>
    /// plane, bounds and the three edge boxes with their lengths are cached by IsValid for one
    /// triangle and then read by Compare.
    /// </summary>
    private TrianglePlane plane;
    private Bounds32 bounds;
    private Box edge0;
    private Box edge1;
    private Box edge2;
    private double length0;
    private double length1;
    private double length2;
    private readonly Vector3[] vertices;

    public TriangleBounds(Vector3[] vertices)
    {
        this.vertices = vertices;
        plane = default(TrianglePlane);
        bounds = Bounds32.Inverted;
        edge0 = Box.Empty;
        edge1 = Box.Empty;
        edge2 = Box.Empty;
        length0 = 0d;
        length1 = 0d;
        length2 = 0d;
    }

    public Bounds32 Convert(Edge triangle)
    {
        Vector3 v0 = vertices[triangle.V0];
        Vector3 v1 = vertices[triangle.V1];
        Vector3 v2 = vertices[triangle.V2];
        return Bounds32.FromCorners(v0, v1).Include(v2);
    }

    /// <summary>
    /// The return codes follow EdgeBounds: -1 for a miss, 1 for fully inside, 0 for split or
    /// crossing, and 2 for crossing while spanning an axis of the box.
    /// </summary>
    public int Compare(Edge triangle, Bounds32 box)
    {
        if (bounds.MinX > box.MaxX || bounds.MaxX < box.MinX)
            return -1;
        if (bounds.MinY > box.MaxY || bounds.MaxY < box.MinY)
            return -1;
        if (bounds.MinZ > box.MaxZ || bounds.MaxZ < box.MinZ)
            return -1;

        // V0 sets the reference, and any vertex that disagrees with it returns 0.
        bool inside = box.Contains(vertices[triangle.V0]);
        if (box.Contains(vertices[triangle.V1]) != inside)
            return 0;
        if (box.Contains(vertices[triangle.V2]) != inside)
            return 0;
        if (inside)
            return 1;

        // covers holds when the triangle's bounds span the box fully on at least one axis.
        bool covers = (bounds.MinX <= box.MinX && bounds.MaxX >= box.MaxX)
            || (bounds.MinY <= box.MinY && bounds.MaxY >= box.MaxY)
            || (bounds.MinZ <= box.MinZ && bounds.MaxZ >= box.MaxZ);

        // The triangle edges against the box, then the twelve box edges against the triangle
        bool touches = box.Intersects(edge0, length0)
            || box.Intersects(edge1, length1)
            || box.Intersects(edge2, length2)
            || plane.CrossesX(box.MinX, box.MinY, box.MinZ, box.Width) >= 0d
            || plane.CrossesY(box.MinX, box.MinY, box.MinZ, box.Height) >= 0d
            || plane.CrossesZ(box.MinX, box.MinY, box.MinZ, box.Depth) >= 0d
            || plane.CrossesX(box.MinX, box.MaxY, box.MinZ, box.Width) >= 0d
            || plane.CrossesY(box.MaxX, box.MinY, box.MinZ, box.Height) >= 0d
            || plane.CrossesZ(box.MaxX, box.MaxY, box.MinZ, box.Depth) >= 0d
            || plane.CrossesX(box.MinX, box.MinY, box.MaxZ, box.Width) >= 0d
            || plane.CrossesY(box.MaxX, box.MinY, box.MaxZ, box.Height) >= 0d
            || plane.CrossesZ(box.MaxX, box.MinY, box.MinZ, box.Depth) >= 0d
            || plane.CrossesX(box.MinX, box.MaxY, box.MaxZ, box.Width) >= 0d
            || plane.CrossesY(box.MinX, box.MinY, box.MaxZ, box.Height) >= 0d
            || plane.CrossesZ(box.MinX, box.MaxY, box.MinZ, box.Depth) >= 0d;

        // A result of -1 comes when neither a triangle edge nor a box edge meets the other shape.
        if (!touches)
            return -1;
        return covers ? 2 : 0;
    }

    public bool IsLess(Edge left, Edge right)
    {
        return left.Equals(right);
    }

    public bool IsGreater(Edge left, Edge right)
    {
        return false;
    }

    /// <summary>
    /// When the plane is degenerate, false is returned before bounds and the edge boxes are
    /// refreshed, so they keep the previous triangle's values.
    /// </summary>
    public bool IsValid(Edge triangle)
    {
        Vector3 v0 = vertices[triangle.V0];
        Vector3 v1 = vertices[triangle.V1];
        Vector3 v2 = vertices[triangle.V2];
        plane = new TrianglePlane(v0, v1, v2);
        if (plane.IsDegenerate)
            return false;
        bounds = Convert(triangle);
        // The edges run v0 to v1, v1 to v2 and v2 to v0.
        length0 = Box.FromSegment(v0, v1, out edge0);
        length1 = Box.FromSegment(v1, v2, out edge1);
        length2 = Box.FromSegment(v2, v0, out edge2);
        return !edge0.IsDegenerate && !edge1.IsDegenerate && !edge2.IsDegenerate;
    }
}

/// <summary>
/// Casts a ray against a triangle.
/// </summary>
[Tag]
[Flag]
[Inline]
internal struct TriangleRayCast : IAreaEvaluator<Edge>
{
    private readonly Vector3[] vertices;

    public TriangleRayCast(Vector3[] vertices)
    {
        this.vertices = vertices;
    }

    [HotPath]
    public double Integrate(Box ray, double maxDistance, Edge triangle, out Edge hit, out Vector3 weights)
    {
        // RayTriangle also writes the weights. A distance is accepted only within 0 to
        // maxDistance, and the hit is the triangle itself.
        double distance = GeometryUtil.RayTriangle(ray.Origin, ray.Direction, vertices[triangle.V0], vertices[triangle.V1], vertices[triangle.V2], out weights);
        if (distance >= 0d && distance <= maxDistance)
        {
            hit = triangle;
            return distance;
        }
        // Weights are reset on a miss, and double.MaxValue is never below a finite best in
        // CastItems.
        hit = Edge.None;
        weights = Vector3.Zero;
        return double.MaxValue;
    }
}

/// <summary>
/// Ray cast for items that can not be hit.
/// </summary>
[Flag]
[Inline]
internal struct NullRayCast<TItem> : IAreaEvaluator<TItem> where TItem : struct
{
    [HotPath]
    public double Integrate(Box ray, double maxDistance, TItem item, out Edge hit, out Vector3 weights)
    {
        // double.MaxValue never beats a finite best, so these items are never recorded as hits.
        hit = Edge.None;
        weights = Vector3.Zero;
        return double.MaxValue;
    }
}
