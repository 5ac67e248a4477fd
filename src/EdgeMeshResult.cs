/// <summary>
/// A set of line segments between points: the distance is the unsigned distance to the nearest
/// segment, found through a quadtree built on the first query.
/// </summary>
internal sealed class EdgeMeshResult : ShapeBase3
{
    public static readonly ReadContext Descriptor = new ComponentFormatOf<EdgeMeshResult>("Shape_Lines", 110);

    private Size2[] edges;
    private EdgeTree tree;

    [Constructor]
    public EdgeMeshResult()
        : base(Descriptor)
    {
    }

    internal EdgeMeshResult(Point2[] vertices, Size2[] edges, CoordinateSystem space, ArrayReader filter, double[][] measures, EdgeTree tree)
        : base(Descriptor, vertices, space, filter, measures)
    {
        this.edges = edges;
        this.tree = tree;
    }

    public override int EdgeCount => edges.Length;

    public override Size2 SampleAt(int index) => edges[index];

    public override double Offset(double x, double y, double maximum = double.MaxValue)
    {
        return GetTree().Cost(0, new Point2(x, y), maximum);
    }

    public override double OffsetDetailed(double x, double y, out Edge segment, out Vector3 location, double maximum = double.MaxValue)
    {
        return GetTree().Cost(0, new Point2(x, y), out segment, out location, maximum);
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        edges = new Size2[stream.ReadInt32()];
        for (int i = 0; i < edges.Length; i++)
        {
            int a = stream.ReadInt32();
            edges[i] = new Size2(a, stream.ReadInt32());
        }
        tree = null;
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteInt32(edges.Length);
        foreach (Size2 edge in edges)
        {
            stream.WriteInt32(edge.X);
            stream.WriteInt32(edge.Y);
        }
    }

    protected override IVectorShape TransformByFace(CoordinateSystem space)
    {
        return new EdgeMeshResult(points, edges, space, FillBrush, measures, tree);
    }

    protected override IVectorShape TransformByLabel(ArrayReader filter)
    {
        return new EdgeMeshResult(points, edges, StrokeColor, filter, measures, tree);
    }

    private EdgeTree GetTree()
    {
        if (tree == null)
        {
            EdgeTree built = new EdgeTree(points, edges);
            for (int i = 0; i < edges.Length; i++)
                built.Insert(i);
            tree = built;
        }
        return tree;
    }

    /// <summary>A quadtree over segment indices.</summary>
    internal sealed class EdgeTree : BoundingGridQuery<int, EdgeTreeSource, SegmentDistance2D>
    {
        internal EdgeTree(Point2[] points, Size2[] edges)
            : base(new EdgeTreeSource(points, edges), new SegmentDistance2D(points, edges))
        {
        }
    }
}
