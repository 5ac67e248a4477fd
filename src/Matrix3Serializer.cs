internal partial struct Matrix3
{
    /// <summary>The binary form: nine doubles, row by row.</summary>
    public static readonly IDeserializer<Matrix3> Serializer = new Matrix3Serializer();
}

internal sealed class Matrix3Serializer : SerializerBase<Matrix3>
{
    public override Matrix3 ReadValue(BinaryStream2 stream)
    {
        double[] m = new double[9];
        for (int i = 0; i < 9; i++)
        {
            m[i] = stream.ReadDouble();
        }
        return new Matrix3(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8]);
    }

    public override void WriteValue(BinaryStream2 stream, Matrix3 value)
    {
        double[] m = { value.M00, value.M01, value.M02, value.M10, value.M11, value.M12, value.M20, value.M21, value.M22 };
        foreach (double v in m)
        {
            stream.WriteDouble(v);
        }
    }
}
