/// <summary>
/// Supplies triangles, given as index triples into a point array, to a spatial tree.
/// </summary>
internal sealed class TriangleTreeSource : IValueComparer<int, Rect2d>
{
    private readonly Edge[] triangles;
    private Vector3 edgePlane0;
    private Vector3 edgePlane1;
    private Vector3 edgePlane2;
    private readonly Point2[] points;

    public TriangleTreeSource(Point2[] points, Edge[] triangles)
    {
        this.points = points;
        this.triangles = triangles;
        edgePlane0 = Vector3.Zero;
        edgePlane1 = Vector3.Zero;
        edgePlane2 = Vector3.Zero;
    }

    /// <summary>
    /// Axis-aligned box of the three vertices.
    /// </summary>
    public Rect2d Convert(int index)
    {
        Edge triangle = triangles[index];
        Point2 p1;
        Point2 p0 = points[triangle.A];
        p1 = points[triangle.B];
        Point2 p2 = points[triangle.C];
        return Rect2d.FromCorners(
            MathUtil.Min(p0.X, p1.X, p2.X),
            MathUtil.Min(p0.Y, p1.Y, p2.Y),
            MathUtil.Max(p0.X, p1.X, p2.X),
            MathUtil.Max(p0.Y, p1.Y, p2.Y));
    }

    /// <summary>
    /// A return of 1 means all vertices are inside the box and 0 means only some are. With no
    /// vertex inside, a ClassifySegment result of 2 for any edge is passed on as 2. Otherwise the
    /// box center is tested against the edge planes cached by the last IsValid call rather than
    /// those of index. A center on the positive side of any plane gives -1, and otherwise 2, which
    /// makes InsertIntoChildren keep the triangle at the parent.
    /// </summary>
    public int Compare(int index, Rect2d bounds)
    {
        Edge triangle = triangles[index];
        Point2 p0, p1, p2;
        bool anyInside;
        bool allInside = anyInside = bounds.Contains(p0 = points[triangle.A]);
        if (bounds.Contains(p1 = points[triangle.B]))
            anyInside = true;
        else
            allInside = false;
        if (bounds.Contains(p2 = points[triangle.C]))
            anyInside = true;
        else
            allInside = false;

        if (allInside)
            return 1;
        if (anyInside)
            return 0;

        if (bounds.ClassifySegment(p0, p1) == 2 || bounds.ClassifySegment(p1, p2) == 2 || bounds.ClassifySegment(p2, p0) == 2)
            return 2;

        Point2 center = bounds.Center;
        if (edgePlane0.Dot(center.X, center.Y, 1d) > 0d)
            return -1;
        if (edgePlane1.Dot(center.X, center.Y, 1d) > 0d)
            return -1;
        if (edgePlane2.Dot(center.X, center.Y, 1d) > 0d)
            return -1;
        return 2;
    }

    /// <summary>
    /// Treats triangles as the same for the same index, the same vertex triple in the same order,
    /// or equal coordinates in the same order. Rotated or reversed vertex orders do not match.
    /// </summary>
    public bool IsLess(int first, int second)
    {
        if (first == second)
            return true;

        Edge firstTriangle = triangles[first];
        Edge secondTriangle = triangles[second];
        if (firstTriangle.A == secondTriangle.A && firstTriangle.B == secondTriangle.B && firstTriangle.C == secondTriangle.C)
            return true;

        Point2 second0, second1, second2;
        Point2 first0 = points[firstTriangle.A];
        Point2 first1 = points[firstTriangle.B];
        Point2 first2 = points[firstTriangle.C];
        second0 = points[secondTriangle.A];
        second1 = points[secondTriangle.B];
        second2 = points[secondTriangle.C];
        if (first0.IsEqual(second0) && first1.IsEqual(second1) && first2.IsEqual(second2))
            return true;

        return false;
    }

    public bool IsGreater(int first, int second)
    {
        return false;
    }

    /// <summary>
    /// Each edge's direction rotated a quarter turn clockwise and normalized gives the line normal
    /// n. The stored (n.X, n.Y, -n·start) makes Dot(x, y, 1) the signed distance of (x, y) from
    /// that edge's line. Compare relies on these planes, so this must run for a triangle before it
    /// is compared.
    /// </summary>
    public bool IsValid(int index)
    {
        Edge triangle = triangles[index];
        Point2 edge, normal;
        Point2 p0 = points[triangle.A];
        Point2 p1 = points[triangle.B];
        Point2 p2 = points[triangle.C];

        edge = p1.Subtract(p0);
        normal = new Point2(edge.Y, -edge.X).Normalize();
        edgePlane0 = new Vector3(normal.X, normal.Y, -normal.Dot(p0));

        edge = p2.Subtract(p1);
        normal = new Point2(edge.Y, -edge.X).Normalize();
        edgePlane1 = new Vector3(normal.X, normal.Y, -normal.Dot(p1));

        edge = p0.Subtract(p2);
        normal = new Point2(edge.Y, -edge.X).Normalize();
        edgePlane2 = new Vector3(normal.X, normal.Y, -normal.Dot(p2));

        return true;
    }
}
