/// <summary>
/// Integer helpers for cube grid sizes, plus a midpoint and a per-axis normalisation of points.
/// </summary>
static class ProjectionMath
{
    [HotPath]
    public static int ComputeLevel(int size)
    {
        // Gives the number of halvings from the full 2^30 grid down to size, capped at 22: size
        // 1024 gives log2(2^20) = 20.
        return MathUtil.Min(22, MathUtil.Log2((1 << 30) / size));
    }
    [HotPath]
    public static int ClampLevel(int size, int minimum = 0, int lowerBound = 256)
    {
        // Rounds the larger of size and minimum up to a power of two within [lowerBound, 2^30]:
        // size 300 gives 512, and size 10 gives 256 with the default lowerBound.
        lowerBound = MathUtil.Clamp(lowerBound, 1 << 0, 1 << 30);
        return (int)MathUtil.NextPowerOfTwo(MathUtil.Clamp(MathUtil.Max(size, minimum), lowerBound, 1 << 30));
    }
    [HotPath]
    public static Edge MidPoint(Edge first, Edge second)
    {
        // The mask clears the sign bit, so a sum that overflows past int.MaxValue still halves to
        // the right value for non-negative coordinates.
        return new Edge(first.X + second.X >> 1 & int.MaxValue, first.Y + second.Y >> 1 & int.MaxValue,
            first.Z + second.Z >> 1 & int.MaxValue);
    }
    [HotPath]
    public static Point2 TransformPoint(Point2 point, WrapOrClamp horizontal, WrapOrClamp vertical)
    {
        double x;
        // A negative result from Normalize rejects the point, and either axis failing gives
        // Point2.Maximum.
        if ((x = horizontal.Normalize(point.X)) < 0)
        {
            return Point2.Maximum;
        }
        double y;
        if ((y = vertical.Normalize(point.Y)) < 0)
        {
            return Point2.Maximum;
        }
        return new Point2(x, y);
    }
}
