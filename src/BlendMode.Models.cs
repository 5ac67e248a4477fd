internal partial struct BlendMode
{
    /// <summary>The binary form: sixteen floats, row by row.</summary>
    public static readonly IDeserializer<BlendMode> Serializer = new BlendModeSerializer();
}

internal sealed class BlendModeSerializer : SerializerBase<BlendMode>
{
    public override BlendMode ReadValue(BinaryStream2 stream)
    {
        float[] m = new float[16];
        for (int i = 0; i < 16; i++)
        {
            m[i] = stream.ReadSingle();
        }
        return new BlendMode(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
    }

    public override void WriteValue(BinaryStream2 stream, BlendMode value)
    {
        float[] m = { value.M11, value.M12, value.M13, value.M14, value.M21, value.M22, value.M23, value.M24, value.M31, value.M32, value.M33, value.M34, value.M41, value.M42, value.M43, value.M44 };
        foreach (float v in m)
        {
            stream.WriteSingle(v);
        }
    }
}
