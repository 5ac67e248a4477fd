internal partial struct Bounds3
{
    /// <summary>The binary form: the centre's three doubles, then the radius.</summary>
    public static readonly IDeserializer<Bounds3> Format = new Bounds3Serializer();
}

internal sealed class Bounds3Serializer : SerializerBase<Bounds3>
{
    public override Bounds3 ReadValue(BinaryStream2 stream)
    {
        double x = stream.ReadDouble(), y = stream.ReadDouble(), z = stream.ReadDouble();
        return new Bounds3(new Vector3(x, y, z), stream.ReadDouble());
    }

    public override void WriteValue(BinaryStream2 stream, Bounds3 value)
    {
        stream.WriteDouble(value.Center.X);
        stream.WriteDouble(value.Center.Y);
        stream.WriteDouble(value.Center.Z);
        stream.WriteDouble(value.Radius);
    }
}
