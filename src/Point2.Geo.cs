/// <summary>
/// The binary form of a point: X then Y as doubles.
/// </summary>
internal partial struct Point2
{
    /// <summary>
    /// The point in a frame whose origin moved by (<paramref name="x"/>, <paramref name="y"/>), as the
    /// barycentric raster transform shifts its tiepoints: pixel p of the shifted raster is p + (x, y) of the old one.
    /// </summary>
    public Point2 Translate(double x, double y) => Add(-x, -y);

    /// <summary>The binary codec under the name the raster transforms use: <see cref="Serializer"/>.</summary>
    internal static IDeserializer<Point2> Codec => Serializer;
}
