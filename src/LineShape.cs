using System;

/// <summary>
/// Group shape: the union of its member shapes, which Union appends. The distance is the smallest
/// member distance; vertices and edges are numbered member by member.
/// </summary>
sealed class LineShape : ShapeBase
{
    private readonly ArrayList<IVectorShape> shapes = new ArrayList<IVectorShape>();

    private double accuracy;

    public override ConfigValue ToConfig()
    {
        ShapeCodec codec = ShapeCodec.Holder.Get();
        ConfigValue members = codec.Schema.ArrayOf().CreateValue().NewInstance();
        for (int i = 0; i < shapes.Count; i++)
            members.Elements.Add().CopyFrom(shapes[i].ToConfig());
        return codec.GroupShape.Create().NewInstance().SetChild("shapes", members).SetChild("georef", ShapeCodec.WriteGeoref(Space)).SetChild("metadata", ShapeCodec.WriteMetadata(Filter)).SetNumber("accuracy", accuracy).Resolve(this);
    }

    public override Rect2d Bounds
    {
        get
        {
            Rect2d bounds = Rect2d.Inverted;
            for (int i = 0; i < shapes.Count; i++)
                bounds = bounds.Union(shapes[i].Origin);
            return bounds;
        }
    }

    public override Rect2d DefaultBounds
    {
        get
        {
            Rect2d bounds = Rect2d.Inverted;
            for (int i = 0; i < shapes.Count; i++)
                bounds = bounds.Union(shapes[i].Pivot);
            return bounds;
        }
    }

    public override bool IsEmpty => shapes.Count == 0;

    public override Alignment Kind => Alignment.Group;

    public override int ChildCount2 => shapes.Count;

    public override int VertexCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < shapes.Count; i++)
                count += shapes[i].Rank;
            return count;
        }
    }

    public override int EdgeCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < shapes.Count; i++)
                count += shapes[i].Width;
            return count;
        }
    }

    /// <summary>Appends the shape to the group; an empty shape adds nothing.</summary>
    public override IVectorShape Union(IVectorShape shape)
    {
        if (shape != null && !shape.IsClosed)
            shapes.Add(shape);
        return this;
    }

    public override IVectorShape ChildAt(int index) => index >= 0 && index < shapes.Count ? shapes[index] : null;

    public override int Compare(IVectorShape shape)
    {
        for (int i = 0; i < shapes.Count; i++)
            if (ReferenceEquals(shapes[i], shape))
                return i;
        return -1;
    }

    /// <summary>The smallest member distance; an empty group is infinitely far away.</summary>
    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        double best = double.MaxValue;
        for (int i = 0; i < shapes.Count; i++)
            best = Math.Min(best, shapes[i].Offset(x, y, Math.Min(best, maxDistance)));
        return best;
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        double best = double.MaxValue;
        edge = Edge.None;
        weights = Vector3.Zero;
        int first = 0;
        for (int i = 0; i < shapes.Count; i++)
        {
            Edge hit;
            Vector3 hitWeights;
            double distance = shapes[i].OffsetDetailed(x, y, out hit, out hitWeights, Math.Min(best, maxDistance));
            if (distance < best)
            {
                best = distance;
                edge = new Edge(hit.X < 0 ? hit.X : hit.X + first, hit.Y < 0 ? hit.Y : hit.Y + first, hit.Z);
                weights = hitWeights;
            }
            first += shapes[i].Rank;
        }
        return best;
    }

    public override Point2 VertexAt(int index)
    {
        for (int i = 0; i < shapes.Count; i++)
        {
            int count = shapes[i].Rank;
            if (index < count)
                return shapes[i].VertexAt(index);
            index -= count;
        }
        return Point2.Undefined;
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        accuracy = stream.ReadDouble();
        shapes.Clear();
        int count = stream.ReadInt32();
        for (int i = 0; i < count; i++)
            shapes.Add((IVectorShape)(object)stream.ReadObject());
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteDouble(accuracy);
        stream.WriteInt32(shapes.Count);
        for (int i = 0; i < shapes.Count; i++)
            stream.WriteObject(shapes[i]);
    }

    protected override IVectorShape TransformByFace(CoordinateSystem space)
    {
        LineShape group = new LineShape(space, FillBrush, accuracy);
        for (int i = 0; i < shapes.Count; i++)
            group.Union(shapes[i].Clip(space));
        return group;
    }

    protected override IVectorShape TransformByLabel(ArrayReader filter)
    {
        LineShape group = new LineShape(StrokeColor, filter, accuracy);
        for (int i = 0; i < shapes.Count; i++)
            group.Union(shapes[i].ClipBy(filter));
        return group;
    }

    [Constructor]
    public LineShape()
        : base(Descriptor)
    {
    }

    internal LineShape(CoordinateSystem space, ArrayReader filter, double accuracy)
        : base(Descriptor, space, filter)
    {
        this.accuracy = accuracy;
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<LineShape>("Shape_Group", 111);
}
