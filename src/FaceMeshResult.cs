/// <summary>
/// A set of triangles over points: the distance is the distance to the nearest triangle, found
/// through a quadtree built on the first query.
/// </summary>
internal sealed class FaceMeshResult : ShapeBase3
{
    public static readonly ReadContext Descriptor = new ComponentFormatOf<FaceMeshResult>("Shape_Mesh", 115);

    private Edge[] faces;
    private FaceTree tree;

    [Constructor]
    public FaceMeshResult()
        : base(Descriptor)
    {
    }

    internal FaceMeshResult(Point2[] vertices, Edge[] faces, CoordinateSystem space, ArrayReader filter, double[][] measures, FaceTree tree)
        : base(Descriptor, vertices, space, filter, measures)
    {
        this.faces = faces;
        this.tree = tree;
    }

    public override int TriangleCount => faces.Length;

    public override Edge FrameAt(int index) => faces[index];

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
        faces = new Edge[stream.ReadInt32()];
        for (int i = 0; i < faces.Length; i++)
        {
            int a = stream.ReadInt32();
            int b = stream.ReadInt32();
            faces[i] = new Edge(a, b, stream.ReadInt32());
        }
        tree = null;
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteInt32(faces.Length);
        foreach (Edge face in faces)
        {
            stream.WriteInt32(face.A);
            stream.WriteInt32(face.B);
            stream.WriteInt32(face.C);
        }
    }

    protected override IVectorShape TransformByFace(CoordinateSystem space)
    {
        return new FaceMeshResult(points, faces, space, FillBrush, measures, tree);
    }

    protected override IVectorShape TransformByLabel(ArrayReader filter)
    {
        return new FaceMeshResult(points, faces, StrokeColor, filter, measures, tree);
    }

    private FaceTree GetTree()
    {
        if (tree == null)
        {
            FaceTree built = new FaceTree(points, faces);
            for (int i = 0; i < faces.Length; i++)
                built.Insert(i);
            tree = built;
        }
        return tree;
    }

    /// <summary>A quadtree over triangle indices.</summary>
    internal sealed class FaceTree : BoundingGridQuery<int, TriangleTreeSource, TriangleClosestPointMetric>
    {
        internal FaceTree(Point2[] points, Edge[] faces)
            : base(new TriangleTreeSource(points, faces), new TriangleClosestPointMetric(points, faces))
        {
        }
    }
}
