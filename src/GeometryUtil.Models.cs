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
    /// The spherical coordinates of a point, the inverse of FromSpherical: X the radius, Y the azimuth
    /// around the z axis (from -pi to pi, 0 on +x), Z the polar angle from +z (0 to pi).
    /// </summary>
    public static Vector3 ToSpherical(Vector3 point)
    {
        double radius = point.Length;
        double polar = radius > 0d ? Math.Acos(Math.Max(-1d, Math.Min(1d, point.Z / radius))) : 0d;
        return new Vector3(radius, Math.Atan2(point.Y, point.X), polar);
    }

    /// <summary>The distance between segments [p1, q1] and [p2, q2].</summary>
    public static double SegmentSegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
    {
        Vector3 d1 = q1.Subtract(p1), d2 = q2.Subtract(p2), r = p1.Subtract(p2);
        double a = d1.Dot(d1), e = d2.Dot(d2), f = d2.Dot(r);
        double s, t;
        if (a <= 1e-300 && e <= 1e-300)
        {
            return r.Length;
        }
        if (a <= 1e-300)
        {
            s = 0d;
            t = Clamp01(f / e);
        }
        else
        {
            double c = d1.Dot(r);
            if (e <= 1e-300)
            {
                t = 0d;
                s = Clamp01(-c / a);
            }
            else
            {
                // Closest points of the two lines, then clamped back onto the segments.
                double b = d1.Dot(d2), denom = a * e - b * b;
                s = denom > 0d ? Clamp01((b * f - c * e) / denom) : 0d;
                t = (b * s + f) / e;
                if (t < 0d)
                {
                    t = 0d;
                    s = Clamp01(-c / a);
                }
                else if (t > 1d)
                {
                    t = 1d;
                    s = Clamp01((b - c) / a);
                }
            }
        }
        return p1.Add(d1.Multiply(s)).Subtract(p2.Add(d2.Multiply(t))).Length;
    }

    /// <summary>The distance between segment [p, q] and triangle (a, b, c); 0 when the segment crosses it.</summary>
    public static double SegmentTriangleDistance(Vector3 p, Vector3 q, Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3 d = q.Subtract(p), e1 = b.Subtract(a), e2 = c.Subtract(a);
        Vector3 h = d.Cross(e2);
        double det = e1.Dot(h);
        // A segment parallel to the plane (det zero but for rounding) can't cross it.
        if (Math.Abs(det) > 1e-12 * d.Length * e1.Length * e2.Length)
        {
            Vector3 s = p.Subtract(a);
            double u = s.Dot(h) / det;
            Vector3 k = s.Cross(e1);
            double v = d.Dot(k) / det;
            double t = e2.Dot(k) / det;
            if (u >= 0d && v >= 0d && u + v <= 1d && t >= 0d && t <= 1d)
            {
                return 0d;
            }
        }
        double result = Math.Min(TriangleDistance(p, a, b, c), TriangleDistance(q, a, b, c));
        result = Math.Min(result, SegmentSegmentDistance(p, q, a, b));
        result = Math.Min(result, SegmentSegmentDistance(p, q, b, c));
        return Math.Min(result, SegmentSegmentDistance(p, q, c, a));
    }

    /// <summary>The distance between two triangles; 0 when they intersect.</summary>
    public static double TriangleTriangleDistance(Vector3 a0, Vector3 a1, Vector3 a2, Vector3 b0, Vector3 b1, Vector3 b2)
    {
        double result = SegmentTriangleDistance(a0, a1, b0, b1, b2);
        result = Math.Min(result, SegmentTriangleDistance(a1, a2, b0, b1, b2));
        result = Math.Min(result, SegmentTriangleDistance(a2, a0, b0, b1, b2));
        result = Math.Min(result, SegmentTriangleDistance(b0, b1, a0, a1, a2));
        result = Math.Min(result, SegmentTriangleDistance(b1, b2, a0, a1, a2));
        return Math.Min(result, SegmentTriangleDistance(b2, b0, a0, a1, a2));
    }

    private static double Clamp01(double value) => value < 0d ? 0d : value > 1d ? 1d : value;
}
