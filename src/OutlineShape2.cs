/// <summary>Inverted shape: the inner shape's signed distance with its sign flipped, so inside and outside swap.</summary>
sealed class OutlineShape2 : HeightmapDecorator
{
    public override ConfigValue ToConfig()
    {
        return ShapeCodec.Holder.Get().InvertShape.Create().NewInstance().SetConfigured("shape", inner).Resolve(this);
    }

    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        return -inner.Offset(x, y, maxDistance);
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        return -inner.OffsetDetailed(x, y, out edge, out weights, maxDistance);
    }

    /// <summary>Inverting twice gives the inner shape back.</summary>
    public override IVectorShape Simplify()
    {
        return inner;
    }

    protected override IVectorShape Transform(IVectorShape value)
    {
        return new OutlineShape2(value);
    }

    [Constructor]
    public OutlineShape2()
        : base(Descriptor, null)
    {
    }

    internal OutlineShape2(IVectorShape value)
        : base(Descriptor, value)
    {
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<OutlineShape2>("Shape_Invert", 112);
}
