/// <summary>The position test the GeoTIFF reader uses for its pixel scale.</summary>
internal partial struct Point2
{
    /// <summary>True when the point is (x, y).</summary>
    public bool IsAt(double x, double y) => X == x && Y == y;
}
