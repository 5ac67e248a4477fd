/// <summary>
/// A simple polygon with many vertices: like PolygonShape, but the nearest segment is found
/// through a quadtree over the ring's segments, built on the first query.
/// </summary>
internal sealed class LargeMeshResult : CyclicRingBase
{
    public static readonly ReadContext Descriptor = new ComponentFormatOf<LargeMeshResult>("Shape_Polygon_N", 119);

    private PolygonVertexTree tree;

    [Constructor]
    public LargeMeshResult()
        : base(Descriptor)
    {
    }

    internal LargeMeshResult(Point2[] vertices, bool inverted, CoordinateSystem space, ArrayReader filter, double[][] measures, PolygonVertexTree tree)
        : base(Descriptor, inverted, vertices, space, filter, measures)
    {
        this.tree = tree;
    }

    public override double Offset(double x, double y, double maximum = double.MaxValue)
    {
        Edge segment;
        Vector3 location;
        double distance = GetTree().Cost(0, new Point2(x, y), out segment, out location);
        return ResolveCrossing(x, y, distance, segment, location);
    }

    public override double OffsetDetailed(double x, double y, out Edge segment, out Vector3 location, double maximum = double.MaxValue)
    {
        double distance = ResolveCrossing(x, y, GetTree().Cost(0, new Point2(x, y), out segment, out location), segment, location);
        // As in PolygonShape, a negative third field (a reversed segment) is clamped to zero.
        segment = new Edge(segment.A, segment.B < 0 ? 0 : segment.B, 0);
        return distance;
    }

    /// <summary>The inverted polygon shares the points and the tree.</summary>
    public override IVectorShape Simplify()
    {
        return new LargeMeshResult(points, !Inverted, Space, Filter, measures, tree);
    }

    protected override IVectorShape TransformByFace(CoordinateSystem space)
    {
        return new LargeMeshResult(points, Inverted, space, FillBrush, measures, tree);
    }

    protected override IVectorShape TransformByLabel(ArrayReader filter)
    {
        return new LargeMeshResult(points, Inverted, StrokeColor, filter, measures, tree);
    }

    /// <summary>The segment tree, holding segment i from vertex i to the next one.</summary>
    private PolygonVertexTree GetTree()
    {
        if (tree == null)
        {
            PolygonVertexTree built = new PolygonVertexTree(points);
            for (int i = 0; i < points.Length; i++)
                built.Insert(i);
            tree = built;
        }
        return tree;
    }
}
