/// <summary>
/// A set of points: the distance is the distance to the nearest point, found through a quadtree
/// built on the first query.
/// </summary>
internal sealed class PointCloudResult : ShapeBase3
{
    public static readonly ReadContext Descriptor = new ComponentFormatOf<PointCloudResult>("Shape_Points", 120);

    private PointTree tree;

    [Constructor]
    public PointCloudResult()
        : base(Descriptor)
    {
    }

    internal PointCloudResult(Point2[] vertices, CoordinateSystem space, ArrayReader filter, double[][] measures, PointTree tree)
        : base(Descriptor, vertices, space, filter, measures)
    {
        this.tree = tree;
    }

    public override double Offset(double x, double y, double maximum = double.MaxValue)
    {
        return GetTree().Cost(0, new Point2(x, y), maximum);
    }

    public override double OffsetDetailed(double x, double y, out Edge segment, out Vector3 location, double maximum = double.MaxValue)
    {
        return GetTree().Cost(0, new Point2(x, y), out segment, out location, maximum);
    }

    protected override IVectorShape TransformByFace(CoordinateSystem space)
    {
        return new PointCloudResult(points, space, FillBrush, measures, tree);
    }

    protected override IVectorShape TransformByLabel(ArrayReader filter)
    {
        return new PointCloudResult(points, StrokeColor, filter, measures, tree);
    }

    private PointTree GetTree()
    {
        if (tree == null)
        {
            PointTree built = new PointTree(points);
            for (int i = 0; i < points.Length; i++)
                built.Insert(i);
            tree = built;
        }
        return tree;
    }

    /// <summary>A quadtree over point indices.</summary>
    internal sealed class PointTree : BoundingGridQuery<int, VertexTreeSource, PointDistanceMetric>
    {
        internal PointTree(Point2[] points)
            : base(new VertexTreeSource(points), new PointDistanceMetric(points))
        {
        }
    }
}
