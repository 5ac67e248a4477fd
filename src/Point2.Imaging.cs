/// <summary>The names the GeoTIFF reader uses for its pixel scale.</summary>
internal partial struct Point2
{
    /// <summary>Same as <see cref="Zero"/>.</summary>
    public static Point2 mhm => Zero;

    /// <summary>True when the point is (x, y).</summary>
    public bool aptl(double x, double y) => X == x && Y == y;
}
