internal partial struct Vector3
{
    /// <summary>The binary form: three doubles.</summary>
    public static IDeserializer<Vector3> Serializer => Format;
}
