using System;

/// <summary>
/// Seven-parameter (position vector) datum shift: geodetic latitude, longitude (radians) and height
/// on the source datum (longitude from its prime meridian) go to geocentric coordinates, are translated (metres),
/// rotated (arc-seconds) and scaled (parts per million), and come back as longitude, latitude and height on the target datum.
/// </summary>
internal sealed class HelmertTransform : CopyableTransform
{
    public static readonly ReadContext Descriptor = new ComponentFormatOf<HelmertTransform>("DatumTransform_Helmert", 25);

    private const double ArcSecond = Math.PI / (180.0 * 3600.0);

    private Datum source;
    private Datum target;
    private Vector3 translation;
    private Vector3 rotation;
    private double scale;
    private GeocentricTransform sourceFrame;
    private GeocentricTransform targetFrame;

    public override Vector3 Transform(double x, double y, double z)
    {
        if (sourceFrame == null)
        {
            sourceFrame = GeocentricTransform.Create(source);
            targetFrame = GeocentricTransform.Create(target);
        }
        Vector3 p = sourceFrame.ToGeocentric(x, y, z);
        double rx = rotation.X * ArcSecond, ry = rotation.Y * ArcSecond, rz = rotation.Z * ArcSecond;
        double m = 1.0 + scale * 1e-6;
        double gx = translation.X + m * (p.X - rz * p.Y + ry * p.Z);
        double gy = translation.Y + m * (rz * p.X + p.Y - rx * p.Z);
        double gz = translation.Z + m * (-ry * p.X + rx * p.Y + p.Z);
        return targetFrame.ToGeodeticVector(gx, gy, gz);
    }

    /// <summary>The shift back, with every parameter negated (exact to first order in the rotations).</summary>
    public override ICopyable Inverse() => new HelmertTransform(target, source, translation.Multiply(-1.0), rotation.Multiply(-1.0), -scale);

    public override bool Equals(ICopyable other)
    {
        HelmertTransform h = other as HelmertTransform;
        return h != null && source.Equals(h.source) && target.Equals(h.target) && translation.Equals(h.translation) && rotation.Equals(h.rotation) && scale == h.scale;
    }

    public override int GetHashCode() => HashCodeCombiner.CombineDouble(scale, HashCodeCombiner.MixInt(translation.GetHashCode(), rotation.GetHashCode()));

    public override ConfigValue ToConfig()
    {
        return TransformConfigurator.Instance.GetInstance().HelmertType.CreateValue().NewInstance().SetConfigured("source", source).SetConfigured("target", target)
            .SetNumber("dx", translation.X).SetNumber("dy", translation.Y).SetNumber("dz", translation.Z)
            .SetNumber("rx", rotation.X).SetNumber("ry", rotation.Y).SetNumber("rz", rotation.Z).SetNumber("scale", scale).Resolve(this);
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        source = (Datum)stream.ReadObject();
        target = (Datum)stream.ReadObject();
        double dx = stream.ReadDouble(), dy = stream.ReadDouble(), dz = stream.ReadDouble();
        double rx = stream.ReadDouble(), ry = stream.ReadDouble(), rz = stream.ReadDouble();
        translation = new Vector3(dx, dy, dz);
        rotation = new Vector3(rx, ry, rz);
        scale = stream.ReadDouble();
        sourceFrame = targetFrame = null;
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteObject(source);
        stream.WriteObject(target);
        stream.WriteDouble(translation.X);
        stream.WriteDouble(translation.Y);
        stream.WriteDouble(translation.Z);
        stream.WriteDouble(rotation.X);
        stream.WriteDouble(rotation.Y);
        stream.WriteDouble(rotation.Z);
        stream.WriteDouble(scale);
    }

    public HelmertTransform() : base(Descriptor)
    {
    }

    public HelmertTransform(Datum source, Datum target, Vector3 translation, Vector3 rotation, double scale) : base(Descriptor)
    {
        this.source = source;
        this.target = target;
        this.translation = translation;
        this.rotation = rotation;
        this.scale = scale;
    }
}
