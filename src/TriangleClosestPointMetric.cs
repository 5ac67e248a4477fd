/// <summary>
/// Measures the distance from a query point to an indexed triangle and finds the closest feature.
/// </summary>
[Tag]
[Flag]
[Inline]
internal struct TriangleClosestPointMetric : IValueEvaluator<int, Point2>
{
    private readonly Edge[] triangles;
    private readonly Point2[] points;

    public TriangleClosestPointMetric(Point2[] points, Edge[] triangles)
    {
        this.points = points;
        this.triangles = triangles;
    }

    /// <summary>
    /// Each t value is the point's projection onto one edge, scaled by that edge's squared length:
    /// t0 is 0 at p0 and |e0|² at p1. Being past the end of one edge and before the start of the
    /// next puts the point in that shared vertex's region, and the plain distance to the vertex is
    /// returned. Otherwise the result is the largest of the three signed distances to the edge
    /// lines, which is non-positive when the point is on the non-positive side of every line. The
    /// limit argument is not used.
    /// </summary>
    [HotPath]
    public double Evaluate(Point2 point, double limit, int index)
    {
        double x = point.X;
        double y = point.Y;
        Edge triangle = triangles[index];
        Point2 p0 = points[triangle.A];
        Point2 p1 = points[triangle.B];
        Point2 p2 = points[triangle.C];
        Point2 e0 = p1.Subtract(p0);
        Point2 e1, e2;
        double lengthSquared0, lengthSquared1, lengthSquared2;
        double t0 = point.Dot(e0) - e0.Dot(p0);
        e1 = p2.Subtract(p1);
        double t1 = point.Dot(e1) - e1.Dot(p1);
        e2 = p0.Subtract(p2);
        double t2 = point.Dot(e2) - e2.Dot(p2);

        if (t2 >= (lengthSquared2 = e2.LengthSquared) && t0 <= 0d)
            return GeometryUtil.Hypot(p0.X - x, p0.Y - y);
        if (t0 >= (lengthSquared0 = e0.LengthSquared) && t1 <= 0d)
            return GeometryUtil.Hypot(p1.X - x, p1.Y - y);
        if (t1 >= (lengthSquared1 = e1.LengthSquared) && t2 <= 0d)
            return GeometryUtil.Hypot(p2.X - x, p2.Y - y);

        double d0 = e0.Dot(p0.Y - y, x - p0.X);
        double d1 = e1.Dot(p1.Y - y, x - p1.X);
        double d2 = e2.Dot(p2.Y - y, x - p2.X);
        return MathUtil.Max(d0 / MathUtil.Sqrt(lengthSquared0), d1 / MathUtil.Sqrt(lengthSquared1), d2 / MathUtil.Sqrt(lengthSquared2));
    }

    /// <summary>
    /// Classifies the point the same way as Evaluate and also returns the closest vertex, edge or
    /// interior location with matching weights.
    /// </summary>
    [HotPath]
    public double Distance(Point2 point, double limit, int index, out Edge closest, out Vector3 weights)
    {
        double x = point.X;
        double y = point.Y;
        Edge triangle = triangles[index];
        Point2 p0 = points[triangle.A];
        Point2 p1 = points[triangle.B];
        Point2 p2 = points[triangle.C];
        Point2 e0 = p1.Subtract(p0);
        Point2 e1, e2;
        double lengthSquared0, lengthSquared1, lengthSquared2;
        double t0 = point.Dot(e0) - e0.Dot(p0);
        e1 = p2.Subtract(p1);
        double t1 = point.Dot(e1) - e1.Dot(p1);
        e2 = p0.Subtract(p2);
        double t2 = point.Dot(e2) - e2.Dot(p2);

        if (t2 >= (lengthSquared2 = e2.LengthSquared) && t0 <= 0d)
        {
            closest = new Edge(triangle.A, 0, 0);
            weights = new Vector3(1d, 0d, 0d);
            return GeometryUtil.Hypot(p0.X - x, p0.Y - y);
        }
        if (t0 >= (lengthSquared0 = e0.LengthSquared) && t1 <= 0d)
        {
            closest = new Edge(triangle.B, 0, 0);
            weights = new Vector3(1d, 0d, 0d);
            return GeometryUtil.Hypot(p1.X - x, p1.Y - y);
        }
        if (t1 >= (lengthSquared1 = e1.LengthSquared) && t2 <= 0d)
        {
            closest = new Edge(triangle.C, 0, 0);
            weights = new Vector3(1d, 0d, 0d);
            return GeometryUtil.Hypot(p2.X - x, p2.Y - y);
        }

        double d0, d1, d2, cross0, cross2;
        d0 = (cross0 = e0.Dot(p0.Y - y, x - p0.X)) / MathUtil.Sqrt(lengthSquared0);
        d1 = e1.Dot(p1.Y - y, x - p1.X) / MathUtil.Sqrt(lengthSquared1);
        d2 = (cross2 = e2.Dot(p2.Y - y, x - p2.X)) / MathUtil.Sqrt(lengthSquared2);

        // Inside case: the scaled cross products become barycentric weights for (A, B, C). Three
        // compare-and-swap steps then sort them in descending order while permuting the vertices
        // to match. For example, weights (0.1, 0.6, 0.3) on (A, B, C) become (0.3, 0.6, 0.1) on
        // (C, B, A), then (0.6, 0.3, 0.1) on (B, C, A).
        if (d0 <= 0d && d1 <= 0d && d2 <= 0d)
        {
            double area = e0.Cross(e2);
            cross0 /= area;
            cross2 /= area;
            closest = triangles[index];
            weights = new Vector3(1d - cross2 - cross0, cross2, cross0);
            if (weights.X < weights.Z)
            {
                weights = new Vector3(weights.Z, weights.Y, weights.X);
                closest = new Edge(closest.C, closest.B, closest.A);
            }
            if (weights.Y < weights.Z)
            {
                weights = new Vector3(weights.X, weights.Z, weights.Y);
                closest = new Edge(closest.A, closest.C, closest.B);
            }
            if (weights.X < weights.Y)
            {
                weights = new Vector3(weights.Y, weights.X, weights.Z);
                closest = new Edge(closest.B, closest.A, closest.C);
            }
            return MathUtil.Max(d0, d1, d2);
        }

        // The edge with the largest signed distance is taken as closest, with ties going to the
        // lower-numbered edge. If d0 ≥ d1 but d0 < d2, control falls through to edge 2.
        if (d0 >= d1)
        {
            if (d0 >= d2)
            {
                // t becomes a 0..1 position along the edge, and the nearer endpoint is listed
                // first with the larger weight. For example, t0 = 0.75 gives (B, A) with weights
                // (0.75, 0.25).
                t0 /= lengthSquared0;
                if (t0 >= 0.5)
                {
                    closest = new Edge(triangle.B, triangle.A, 0);
                    weights = new Vector3(t0, 1d - t0, 0d);
                }
                else
                {
                    closest = new Edge(triangle.A, triangle.B, 0);
                    weights = new Vector3(1d - t0, t0, 0d);
                }
                return d0;
            }
        }
        else if (d1 >= d2)
        {
            t1 /= lengthSquared1;
            if (t1 >= 0.5)
            {
                closest = new Edge(triangle.C, triangle.B, 0);
                weights = new Vector3(t1, 1d - t1, 0d);
            }
            else
            {
                closest = new Edge(triangle.B, triangle.C, 0);
                weights = new Vector3(1d - t1, t1, 0d);
            }
            return d1;
        }

        t2 /= lengthSquared2;
        if (t2 >= 0.5)
        {
            closest = new Edge(triangle.A, triangle.C, 0);
            weights = new Vector3(t2, 1d - t2, 0d);
        }
        else
        {
            closest = new Edge(triangle.C, triangle.A, 0);
            weights = new Vector3(1d - t2, t2, 0d);
        }
        return d2;
    }
}
