using System;

internal static partial class GeometryUtil
{
    /// <summary>
    /// The point at <paramref name="radius"/> with the azimuth (around Z, from X) and the polar
    /// angle (from +Z), in radians.
    /// </summary>
    public static Vector3 FromSpherical(double radius, double azimuth, double polar)
    {
        double s = radius * Math.Sin(polar);
        return new Vector3(s * Math.Cos(azimuth), s * Math.Sin(azimuth), radius * Math.Cos(polar));
    }

    /// <summary>
    /// Where the ray from <paramref name="origin"/> along <paramref name="direction"/> meets the
    /// triangle (a, b, c): the distance in units of the direction, with the barycentric weights of
    /// a, b and c; -1 when the ray misses it or runs parallel to it.
    /// </summary>
    public static double IntersectTriangle(Vector3 origin, Vector3 direction, Vector3 a, Vector3 b, Vector3 c, out Vector3 weights)
    {
        weights = Vector3.Zero;
        Vector3 ab = b.Subtract(a);
        Vector3 ac = c.Subtract(a);
        Vector3 p = direction.Cross(ac);
        double det = ab.Dot(p);
        if (Math.Abs(det) < 1e-15)
        {
            return -1.0;
        }
        Vector3 t = origin.Subtract(a);
        double u = t.Dot(p) / det;
        if (u < 0.0 || u > 1.0)
        {
            return -1.0;
        }
        Vector3 q = t.Cross(ab);
        double v = direction.Dot(q) / det;
        if (v < 0.0 || u + v > 1.0)
        {
            return -1.0;
        }
        double distance = ac.Dot(q) / det;
        if (distance < 0.0)
        {
            return -1.0;
        }
        weights = new Vector3(1.0 - u - v, u, v);
        return distance;
    }
}
