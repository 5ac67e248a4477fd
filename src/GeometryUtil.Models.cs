using System;

internal static partial class GeometryUtil
{
    /// <summary>
    /// Spherical interpolation between two vectors: the direction turns at a constant rate from a
    /// (t = 0) to b (t = 1); nearly parallel vectors are interpolated linearly.
    /// </summary>
    public static Vector3 Slerp(Vector3 a, Vector3 b, double t)
    {
        double lengths = a.Length * b.Length;
        double cos = lengths > 0d ? Math.Max(-1d, Math.Min(1d, a.Dot(b) / lengths)) : 1d;
        double angle = Math.Acos(cos);
        double sin = Math.Sin(angle);
        if (sin < 1e-9)
        {
            return a.Scale(1d - t).Add(b.Scale(t));
        }
        return a.Scale(Math.Sin((1d - t) * angle) / sin).Add(b.Scale(Math.Sin(t * angle) / sin));
    }

    /// <summary>
    /// The spherical coordinates of a point: X the radius, Y the longitude around the y axis (from -pi
    /// to pi, 0 on +x), Z the polar angle from +y (0 to pi).
    /// </summary>
    public static Vector3 ToSpherical(Vector3 point)
    {
        double radius = point.Length;
        double polar = radius > 0d ? Math.Acos(Math.Max(-1d, Math.Min(1d, point.Y / radius))) : 0d;
        return new Vector3(radius, Math.Atan2(point.Z, point.X), polar);
    }
}
