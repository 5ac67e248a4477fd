/// <summary>
/// The binary form of a point: X then Y as doubles.
/// </summary>
internal partial struct Point2
{
    /// <summary>The point moved by (<paramref name="x"/>, <paramref name="y"/>).</summary>
    public Point2 Translate(double x, double y) => Add(x, y);

    internal static class Codec
    {
        public static Point2 Read(BinaryStream2 stream)
        {
            double x = stream.ReadDouble();
            return new Point2(x, stream.ReadDouble());
        }

        public static void Write(BinaryStream2 stream, Point2 value)
        {
            stream.WriteDouble(value.X);
            stream.WriteDouble(value.Y);
        }
    }
}
