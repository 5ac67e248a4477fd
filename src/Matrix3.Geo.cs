/// <summary>
/// The near-equality test and the binary form (nine doubles, row by row) that raster transforms use.
/// </summary>
internal partial struct Matrix3
{
    public bool ApproxEquals(Matrix3 other) => NearlyEquals(other);

    internal static class Codec
    {
        public static Matrix3 Read(BinaryStream2 stream)
        {
            double m00 = stream.ReadDouble(), m01 = stream.ReadDouble(), m02 = stream.ReadDouble();
            double m10 = stream.ReadDouble(), m11 = stream.ReadDouble(), m12 = stream.ReadDouble();
            double m20 = stream.ReadDouble(), m21 = stream.ReadDouble(), m22 = stream.ReadDouble();
            return new Matrix3(m00, m01, m02, m10, m11, m12, m20, m21, m22);
        }

        public static void Write(BinaryStream2 stream, Matrix3 m)
        {
            stream.WriteDouble(m.M00);
            stream.WriteDouble(m.M01);
            stream.WriteDouble(m.M02);
            stream.WriteDouble(m.M10);
            stream.WriteDouble(m.M11);
            stream.WriteDouble(m.M12);
            stream.WriteDouble(m.M20);
            stream.WriteDouble(m.M21);
            stream.WriteDouble(m.M22);
        }
    }
}
