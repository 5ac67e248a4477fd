/// <summary>
/// Polygons as linked edges (open chains or several rings): signed distances through a quadtree
/// over the edges, each edge knowing the edges before and after it.
/// </summary>
internal sealed class FlippedMeshResult : TopologyBase
{
    public static readonly ReadContext Descriptor = new ComponentFormatOf<FlippedMeshResult>("Shape_Polygon", 121);

    private Size2[] edges;
    private Size2[] links;
    private PolygonEdgeIndex tree;

    [Constructor]
    public FlippedMeshResult()
        : base(Descriptor)
    {
    }

    internal FlippedMeshResult(Point2[] vertices, Size2[] edges, Size2[] links, bool inverted, CoordinateSystem space, ArrayReader filter, double[][] measures, PolygonEdgeIndex tree)
        : base(Descriptor, inverted, vertices, space, filter, measures)
    {
        this.edges = edges;
        this.links = links;
        this.tree = tree;
    }

    public override int EdgeCount => edges.Length;

    public override Size2 SampleAt(int index) => edges[index];

    /// <summary>The edge after this one, -1 at the end of an open chain.</summary>
    public override int CountAt(int index) => links[index].Y;

    /// <summary>The edge before this one, -1 at the start of an open chain.</summary>
    public override int IndexOf(int index) => links[index].X;

    /// <summary>The edges before and after this one, as GetIndices walks a chain back to its start.</summary>
    public override Size2 PointAt(int index) => links[index];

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
        segment = new Edge(segment.A, segment.B < 0 ? 0 : segment.B, 0);
        return distance;
    }

    public override IVectorShape Simplify()
    {
        return new FlippedMeshResult(points, edges, links, !Inverted, Space, Filter, measures, tree);
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        int count = stream.ReadInt32();
        edges = new Size2[count];
        links = new Size2[count];
        for (int i = 0; i < count; i++)
        {
            int a = stream.ReadInt32(), b = stream.ReadInt32(), c = stream.ReadInt32();
            edges[i] = new Size2(a, b);
            links[i] = new Size2(c, stream.ReadInt32());
        }
        tree = null;
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteInt32(edges.Length);
        for (int i = 0; i < edges.Length; i++)
        {
            stream.WriteInt32(edges[i].X);
            stream.WriteInt32(edges[i].Y);
            stream.WriteInt32(links[i].X);
            stream.WriteInt32(links[i].Y);
        }
    }

    protected override IVectorShape TransformByFace(CoordinateSystem space)
    {
        return new FlippedMeshResult(points, edges, links, Inverted, space, FillBrush, measures, tree);
    }

    protected override IVectorShape TransformByLabel(ArrayReader filter)
    {
        return new FlippedMeshResult(points, edges, links, Inverted, StrokeColor, filter, measures, tree);
    }

    private PolygonEdgeIndex GetTree()
    {
        if (tree == null)
        {
            PolygonEdgeIndex built = new PolygonEdgeIndex(points, edges, links);
            for (int i = 0; i < edges.Length; i++)
                built.Insert(i);
            tree = built;
        }
        return tree;
    }
}
