using System;

/// <summary>
/// A triangle with its plane, for testing the axis-aligned edges of a box against it.
/// </summary>
internal struct TrianglePlane
{
    private readonly Vector3 v0;
    private readonly Vector3 v1;
    private readonly Vector3 v2;
    private readonly Vector3 normal;
    private readonly double distance;

    public TrianglePlane(Vector3 v0, Vector3 v1, Vector3 v2)
    {
        this.v0 = v0;
        this.v1 = v1;
        this.v2 = v2;
        normal = v1.Subtract(v0).Cross(v2.Subtract(v0));
        distance = normal.Dot(v0);
    }

    /// <summary>True when the corners are collinear (or not finite), so there is no plane.</summary>
    public bool IsDegenerate => !(normal.LengthSquared > 0.0) || double.IsInfinity(normal.LengthSquared);

    /// <summary>
    /// Where the segment from (x, y, z) to (x + length, y, z) meets the triangle: the distance
    /// from its start, or -1 when it misses.
    /// </summary>
    public double CrossesX(double x, double y, double z, double length) => Crosses(new Vector3(x, y, z), 0, length);

    public double CrossesY(double x, double y, double z, double length) => Crosses(new Vector3(x, y, z), 1, length);

    public double CrossesZ(double x, double y, double z, double length) => Crosses(new Vector3(x, y, z), 2, length);

    private double Crosses(Vector3 start, int axis, double length)
    {
        double along = axis == 0 ? normal.X : axis == 1 ? normal.Y : normal.Z;
        if (along == 0.0)
            return -1.0;
        double t = (distance - normal.Dot(start)) / along;
        if (!(t >= 0.0 && t <= length))
            return -1.0;
        Vector3 p = axis == 0 ? start.Add(t, 0.0, 0.0) : axis == 1 ? start.Add(0.0, t, 0.0) : start.Add(0.0, 0.0, t);
        // Inside when the point lies on the inner side of all three edges.
        if (normal.Dot(v1.Subtract(v0).Cross(p.Subtract(v0))) < 0.0
            || normal.Dot(v2.Subtract(v1).Cross(p.Subtract(v1))) < 0.0
            || normal.Dot(v0.Subtract(v2).Cross(p.Subtract(v2))) < 0.0)
            return -1.0;
        return t;
    }
}
