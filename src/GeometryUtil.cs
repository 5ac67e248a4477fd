using System;

/// <summary>Lengths and distances of vectors given by components.</summary>
internal static partial class GeometryUtil
{
    public static double LengthSquared(double x, double y) => x * x + y * y;
    public static double LengthSquared(double x, double y, double z) => x * x + y * y + z * z;
    public static double Length(double x, double y) => Math.Sqrt(x * x + y * y);
    public static double Length(double x, double y, double z) => Math.Sqrt(x * x + y * y + z * z);
    public static float Length(float x, float y) => MathF.Sqrt(x * x + y * y);
    public static float Length(float x, float y, float z) => MathF.Sqrt(x * x + y * y + z * z);

    /// <summary>One over the length, so a vector times it has unit length; 0 for the zero vector.</summary>
    public static float InverseLength(float x, float y, float z)
    {
        float squared = x * x + y * y + z * z;
        return squared > 0f ? 1f / MathF.Sqrt(squared) : 0f;
    }

    /// <summary>sqrt(x² + y²) without intermediate overflow.</summary>
    public static double Hypot(double x, double y)
    {
        x = Math.Abs(x);
        y = Math.Abs(y);
        double max = Math.Max(x, y), min = Math.Min(x, y);
        if (max == 0.0 || double.IsInfinity(max))
            return max;
        double r = min / max;
        return max * Math.Sqrt(1.0 + r * r);
    }

    /// <summary>The z component of the cross product of (x1, y1) and (x2, y2).</summary>
    public static double Cross(double x1, double y1, double x2, double y2) => x1 * y2 - y1 * x2;
}
