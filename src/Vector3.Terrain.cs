internal partial struct Vector3
{
    /// <summary>The binary codec of a vector: X, Y and Z as doubles.</summary>
    public static readonly IDeserializer<Vector3> Format = new DoubleVector3Serializer();

    public Vector3 ScaleBy(double factor) => Scale(factor);
}
