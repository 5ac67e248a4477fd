using System;

/// <summary>Offset shape: the inner shape's distance plus a constant, which grows or shrinks its outline.</summary>
sealed class OffsetShape : HeightmapDecorator
{
    private double offset;

    public override ConfigValue ToConfig()
    {
        return ShapeCodec.Holder.Get().OffsetShape.Create().NewInstance().SetConfigured("shape", (IFactory)inner).SetNumber("offset", offset).Resolve(this);
    }

    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        return inner.Offset(x, y, maxDistance - offset) + offset;
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        return inner.OffsetDetailed(x, y, out edge, out weights, maxDistance - offset) + offset;
    }

    /// <summary>Offsets add up, so a second offset changes this one instead of wrapping it.</summary>
    public override IVectorShape Scaled(double factor)
    {
        if (factor == 0.0)
            return this;
        return new OffsetShape(inner, offset + factor);
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        offset = stream.ReadDouble();
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteDouble(offset);
    }

    protected override IVectorShape Transform(IVectorShape value)
    {
        return new OffsetShape(value, offset);
    }

    [Constructor]
    public OffsetShape()
        : base(Descriptor, null)
    {
    }

    internal OffsetShape(IVectorShape value, double offset)
        : base(Descriptor, value)
    {
        this.offset = offset;
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<OffsetShape>("Shape_Offset", 117);
}
