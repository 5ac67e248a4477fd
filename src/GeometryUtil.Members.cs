using System;

internal static partial class GeometryUtil
{
    /// <summary>
    /// Twice the signed area of the triangle a, b, c: positive when c lies to the left of the line
    /// from a to b (counter-clockwise with y up), zero when the three are collinear.
    /// </summary>
    public static double Orient(Point2 a, Point2 b, Point2 c) => Orient(a.X, a.Y, b.X, b.Y, c.X, c.Y);

    public static double Orient(double ax, double ay, double bx, double by, double cx, double cy) => (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);

    /// <summary>Signed area of the triangle, positive when counter-clockwise.</summary>
    public static double SignedArea(Point2 a, Point2 b, Point2 c) => 0.5 * Orient(a, b, c);

    public static double TriangleArea(Point2 a, Point2 b, Point2 c) => SignedArea(a, b, c);

    /// <summary>Area of the triangle in space: half the length of the cross product of two sides.</summary>
    public static double TriangleArea(double x0, double y0, double z0, double x1, double y1, double z1, double x2, double y2, double z2)
    {
        double ux = x1 - x0, uy = y1 - y0, uz = z1 - z0;
        double vx = x2 - x0, vy = y2 - y0, vz = z2 - z0;
        return 0.5 * Length(uy * vz - uz * vy, uz * vx - ux * vz, ux * vy - uy * vx);
    }

    /// <summary>
    /// Signed area of the ring points[first..last] (both inclusive, closed back to first),
    /// positive when counter-clockwise.
    /// </summary>
    public static double PolygonArea(Point2[] points, int first, int last)
    {
        double sum = 0.0;
        for (int i = first, j = last; i <= last; j = i++)
            sum += (points[j].X - points[i].X) * (points[j].Y + points[i].Y);
        return 0.5 * sum;
    }

    public static double SignedArea(Point2[] points, int first, int last) => PolygonArea(points, first, last);

    /// <summary>True when the segments a-b and c-d cross or touch.</summary>
    public static bool SegmentsCross(Point2 a, Point2 b, Point2 c, Point2 d)
    {
        double c1 = Orient(a, b, c), d1 = Orient(a, b, d);
        if (c1 * d1 > 0.0)
            return false;
        double a1 = Orient(c, d, a), b1 = Orient(c, d, b);
        if (a1 * b1 > 0.0)
            return false;
        if (c1 == 0.0 && d1 == 0.0)
        {
            // Collinear: they meet when their extents overlap on both axes.
            return Math.Max(Math.Min(a.X, b.X), Math.Min(c.X, d.X)) <= Math.Min(Math.Max(a.X, b.X), Math.Max(c.X, d.X))
                && Math.Max(Math.Min(a.Y, b.Y), Math.Min(c.Y, d.Y)) <= Math.Min(Math.Max(a.Y, b.Y), Math.Max(c.Y, d.Y));
        }
        return true;
    }

    /// <summary>True when the quad a, b, c, d (in ring order) crosses itself like a bow tie.</summary>
    public static bool IsTwisted(Point2 a, Point2 b, Point2 c, Point2 d) => SegmentsCross(a, b, c, d) || SegmentsCross(b, c, d, a);

    /// <summary>
    /// The point of segment a-b nearest to the origin (callers shift the ends by the query point):
    /// closest.X is its distance, closest.Y the parameter t, 0 at a and 1 at b.
    /// </summary>
    public static void ClosestOnSegment(double ax, double ay, double bx, double by, out Point2 closest)
    {
        double dx = bx - ax, dy = by - ay;
        double lengthSquared = dx * dx + dy * dy;
        double t = lengthSquared > 0.0 ? -(ax * dx + ay * dy) / lengthSquared : 0.0;
        t = t <= 0.0 ? 0.0 : t >= 1.0 ? 1.0 : t;
        closest = new Point2(Length(ax + t * dx, ay + t * dy), t);
    }

    /// <summary>Distance from the origin to the segment a-b.</summary>
    public static double SegmentDistance(double ax, double ay, double bx, double by)
    {
        Point2 closest;
        ClosestOnSegment(ax, ay, bx, by, out closest);
        return closest.X;
    }

    public static void CartesianLocation(double ax, double ay, double bx, double by, out Point2 closest) => ClosestOnSegment(ax, ay, bx, by, out closest);

    public static double CartesianDistance(double ax, double ay, double bx, double by) => SegmentDistance(ax, ay, bx, by);

    /// <summary>Distance from the origin to the segment a-b in space.</summary>
    public static double SegmentDistance(Vector3 a, Vector3 b)
    {
        Vector3 d = b.Subtract(a);
        double lengthSquared = d.LengthSquared;
        double t = lengthSquared > 0.0 ? -a.Dot(d) / lengthSquared : 0.0;
        t = t <= 0.0 ? 0.0 : t >= 1.0 ? 1.0 : t;
        return a.Add(d.Multiply(t)).Length;
    }

    /// <summary>
    /// Where the ray origin + t * direction meets the triangle v0, v1, v2: returns t, with the
    /// barycentric weights of the hit for v0, v1, v2; -1 when it misses or runs parallel.
    /// </summary>
    public static double RayTriangle(Vector3 origin, Vector3 direction, Vector3 v0, Vector3 v1, Vector3 v2, out Vector3 weights)
    {
        weights = Vector3.Zero;
        Vector3 e1 = v1.Subtract(v0), e2 = v2.Subtract(v0);
        Vector3 p = direction.Cross(e2);
        double det = e1.Dot(p);
        if (det == 0.0 || double.IsNaN(det))
            return -1.0;
        double inverse = 1.0 / det;
        Vector3 s = origin.Subtract(v0);
        double u = s.Dot(p) * inverse;
        if (u < 0.0 || u > 1.0)
            return -1.0;
        Vector3 q = s.Cross(e1);
        double v = direction.Dot(q) * inverse;
        if (v < 0.0 || u + v > 1.0)
            return -1.0;
        weights = new Vector3(1.0 - u - v, u, v);
        return e2.Dot(q) * inverse;
    }

    /// <summary>Distance from the point p to the triangle a, b, c in space (nearest point by region).</summary>
    public static double TriangleDistance(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3 ab = b.Subtract(a), ac = c.Subtract(a), ap = p.Subtract(a);
        double d1 = ab.Dot(ap), d2 = ac.Dot(ap);
        if (d1 <= 0.0 && d2 <= 0.0)
            return ap.Length;
        Vector3 bp = p.Subtract(b);
        double d3 = ab.Dot(bp), d4 = ac.Dot(bp);
        if (d3 >= 0.0 && d4 <= d3)
            return bp.Length;
        double vc = d1 * d4 - d3 * d2;
        if (vc <= 0.0 && d1 >= 0.0 && d3 <= 0.0)
            return ap.Subtract(ab.Multiply(d1 / (d1 - d3))).Length;
        Vector3 cp = p.Subtract(c);
        double d5 = ab.Dot(cp), d6 = ac.Dot(cp);
        if (d6 >= 0.0 && d5 <= d6)
            return cp.Length;
        double vb = d5 * d2 - d1 * d6;
        if (vb <= 0.0 && d2 >= 0.0 && d6 <= 0.0)
            return ap.Subtract(ac.Multiply(d2 / (d2 - d6))).Length;
        double va = d3 * d6 - d5 * d4;
        if (va <= 0.0 && d4 - d3 >= 0.0 && d5 - d6 >= 0.0)
            return bp.Subtract(c.Subtract(b).Multiply((d4 - d3) / ((d4 - d3) + (d5 - d6)))).Length;
        double denominator = 1.0 / (va + vb + vc);
        return ap.Subtract(ab.Multiply(vb * denominator)).Subtract(ac.Multiply(vc * denominator)).Length;
    }
}

internal static partial class GeometryUtil
{
    /// <summary>The point at fraction t of the way from a to b.</summary>
    public static Point2 Lerp(Point2 a, Point2 b, double t) => new Point2(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);

    public static Vector3 Lerp(Vector3 a, Vector3 b, double t) => a.Add(b.Subtract(a).Multiply(t));
}

internal static partial class GeometryUtil
{
    /// <summary>
    /// The width of the view between the left and right planes (0 and 1) at the distance: the angle
    /// between their inward normals is pi minus the field of view.
    /// </summary>
    public static double ComputeExtent(ICursor frustum, double distance)
    {
        Vector3 left = frustum.Seek(0).Normal.Normalize();
        Vector3 right = frustum.Seek(1).Normal.Normalize();
        double halfFov = (Math.PI - Math.Acos(Math.Max(-1d, Math.Min(1d, left.Dot(right))))) / 2d;

        return 2d * distance * Math.Tan(halfFov);
    }
}
