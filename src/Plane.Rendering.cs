/// <summary>The plane operations of the cameras, shadow cascades and the tetrahedra clipper.</summary>
internal partial struct Plane
{
    /// <summary>The plane z = 0.</summary>
    public static readonly Plane Default = new Plane(0d, 0d, 1d, 0d);

    /// <summary>The plane through the point with the given normal.</summary>
    public static Plane FromNormal(Vector3 point, Vector3 normal) => new Plane(normal.X, normal.Y, normal.Z, -normal.Dot(point));

    /// <summary>Same as <see cref="FromNormal(Vector3, Vector3)"/>.</summary>
    public static Plane FromPointNormal(Vector3 point, Vector3 normal) => FromNormal(point, normal);

    /// <summary>A x + B y + C z + D: the signed distance of the point when the normal is a unit vector.</summary>
    public double Distance(Vector3 p) => A * p.X + B * p.Y + C * p.Z + D;

    /// <summary>The vector with its part along the normal removed.</summary>
    public Vector3 ProjectVector(Vector3 v)
    {
        Vector3 n = Normal;
        return v.Subtract(n.Multiply(n.Dot(v) / n.Dot(n)));
    }

    /// <summary>The point where the line through a and b meets the plane.</summary>
    public Vector3 Intersect(Vector3 a, Vector3 b)
    {
        double da = Distance(a);
        double t = da / (da - Distance(b));
        return a.Add(b.Subtract(a).Multiply(t));
    }
}
