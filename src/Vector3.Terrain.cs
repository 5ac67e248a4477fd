internal partial struct Vector3
{
    /// <summary>The binary codec of a vector: X, Y and Z as doubles.</summary>
    public static readonly IDeserializer<Vector3> Format = new DoubleVector3Serializer();

    public static Codec<Vector3> Codec => (Codec<Vector3>)Format;

    public Vector3 ScaleBy(double factor) => Scale(factor);
}

internal partial struct Vector3
{
    /// <summary>The barycentric blend of three values with X, Y and Z as their weights.</summary>
    public double Interpolate(double a, double b, double c) => X * a + Y * b + Z * c;
}

internal partial struct Vector3
{
    /// <summary>The vector moved by (x, y, z).</summary>
    public Vector3 Offset(double x, double y, double z) => Add(x, y, z);
}
