using System;

/// <summary>
/// Planar similarity: X and Y are rotated by an angle (radians), scaled and then offset; Z passes
/// through.
/// </summary>
internal sealed class SimilarityTransform : CopyableTransform
{
    public static readonly ReadContext Descriptor = new ComponentFormatOf<SimilarityTransform>("DatumTransform_Similarity", 27);

    private double offsetX;
    private double offsetY;
    private double scale;
    private double angle;

    /// <summary>Takes (latitude, longitude, height) like every datum transform and maps the (longitude, latitude) point.</summary>
    public override Vector3 Transform(double x, double y, double z)
    {
        double c = scale * Math.Cos(angle), s = scale * Math.Sin(angle);
        return new Vector3(c * y - s * x + offsetX, s * y + c * x + offsetY, z);
    }

    public override ICopyable Inverse()
    {
        // p = sRq + t, so q = (1/s)R(-a)p - (1/s)R(-a)t.
        double c = Math.Cos(-angle) / scale, s = Math.Sin(-angle) / scale;
        return new SimilarityTransform(-(c * offsetX - s * offsetY), -(s * offsetX + c * offsetY), 1.0 / scale, -angle);
    }

    public override bool Equals(ICopyable other)
    {
        SimilarityTransform t = other as SimilarityTransform;
        return t != null && offsetX == t.offsetX && offsetY == t.offsetY && scale == t.scale && angle == t.angle;
    }

    public override int GetHashCode() => HashCodeCombiner.CombineDouble(offsetX, HashCodeCombiner.CombineDouble(offsetY, HashCodeCombiner.CombineDouble(scale, HashCodeCombiner.CombineDouble(angle))));

    public override ConfigValue ToConfig()
    {
        return TransformConfigurator.Instance.GetInstance().SimilarityType.CreateValue().NewInstance().SetNumber("x", offsetX).SetNumber("y", offsetY).SetNumber("scale", scale).SetNumber("angle", angle).Resolve(this);
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        offsetX = stream.ReadDouble();
        offsetY = stream.ReadDouble();
        scale = stream.ReadDouble();
        angle = stream.ReadDouble();
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteDouble(offsetX);
        stream.WriteDouble(offsetY);
        stream.WriteDouble(scale);
        stream.WriteDouble(angle);
    }

    public SimilarityTransform() : base(Descriptor)
    {
    }

    public SimilarityTransform(double offsetX, double offsetY, double scale, double angle) : base(Descriptor)
    {
        this.offsetX = offsetX;
        this.offsetY = offsetY;
        this.scale = scale;
        this.angle = angle;
    }
}
