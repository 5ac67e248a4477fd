using System;

/// <summary>
/// Georef shape: the inner shape seen in another coordinate system. Query points are mapped into
/// the inner shape's system and the distances found there are scaled back.
/// </summary>
sealed class ChangeSpaceShape : ShapeBase
{
    private IVectorShape inner;
    private double accuracy;
    private CoordinateTransformation forward;
    private CoordinateTransformation backward;

    public override ConfigValue ToConfig()
    {
        return ShapeCodec.Holder.Get().GeorefShape.Create().NewInstance().SetConfigured("shape", inner).SetChild("georef", ShapeCodec.WriteGeoref(Space)).SetNumber("accuracy", accuracy).Resolve(this);
    }

    public override Rect2d Bounds
    {
        get
        {
            Rect2d bounds = inner.Origin;
            if (bounds.IsEmpty || bounds.Equals(Rect2d.Unbounded))
                return bounds;
            Point2 lowerLeft = forward.Create(bounds.MinX, bounds.MinY), lowerRight = forward.Create(bounds.MaxX, bounds.MinY);
            Point2 upperLeft = forward.Create(bounds.MinX, bounds.MaxY), upperRight = forward.Create(bounds.MaxX, bounds.MaxY);
            // A corner outside the target system leaves the extent unknown.
            if (lowerLeft.IsEmpty || lowerRight.IsEmpty || upperLeft.IsEmpty || upperRight.IsEmpty)
                return Rect2d.Unbounded;
            return Rect2d.Inverted.Expand(lowerLeft).Expand(lowerRight).Expand(upperLeft).Expand(upperRight);
        }
    }

    public override IVectorShape ChildAt(int index) => inner;

    public override int ChildCount2 => 1;

    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        Point2 p = backward.Create(x, y);
        if (p.IsEmpty)
            return double.MaxValue;
        return forward.Scale(inner.Offset(p.X, p.Y, backward.Scale(maxDistance)));
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        Point2 p = backward.Create(x, y);
        if (p.IsEmpty)
        {
            edge = Edge.None;
            weights = Vector3.Zero;
            return double.MaxValue;
        }
        return forward.Scale(inner.OffsetDetailed(p.X, p.Y, out edge, out weights, backward.Scale(maxDistance)));
    }

    public override Point2 VertexAt(int index)
    {
        Point2 p = inner.VertexAt(index);
        return forward.Create(p.X, p.Y);
    }

    public override int VertexCount => inner.Rank;

    /// <summary>Another system maps from the inner shape directly, not through this one.</summary>
    public override IVectorShape Translate(CoordinateSystem space, double height = 0)
    {
        if (space.Equals(Space))
            return this;
        return inner.Translate(space, height);
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        inner = (IVectorShape)(object)stream.ReadObject();
        accuracy = stream.ReadDouble();
        Connect(null, false);
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteObject(inner);
        stream.WriteDouble(accuracy);
    }

    protected override IVectorShape TransformByFace(CoordinateSystem space)
    {
        return new ChangeSpaceShape(inner, space, accuracy, null, false);
    }

    protected override IVectorShape TransformByLabel(ArrayReader filter)
    {
        return new ChangeSpaceShape(inner.ClipBy(filter), Space, accuracy, null, false);
    }

    /// <summary>
    /// The operations between the inner system and this one; without a given transform one is
    /// looked up in the registry unless strict is set.
    /// </summary>
    private void Connect(ICopyable transform, bool strict)
    {
        forward = new CoordinateTransformation(inner.Anchor, Space, transform, !strict);
        backward = forward.Inverse();
    }

    [Constructor]
    public ChangeSpaceShape()
        : base(Descriptor)
    {
    }

    internal ChangeSpaceShape(IVectorShape inner, CoordinateSystem space, double accuracy, ICopyable transform, bool strict)
        : base(Descriptor, space, inner.Alignment)
    {
        this.inner = inner;
        this.accuracy = accuracy;
        Connect(transform, strict);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<ChangeSpaceShape>("Shape_Georef", 109);

    public static readonly LogChannel Log = LogFactory.GetLog("Tinman.Terrain.Shapes.Shape_Georef");
}
