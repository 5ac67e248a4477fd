using System;

/// <summary>A ray: an origin and a direction (for boxes, the center and the half extent).</summary>
internal partial struct Box : IEquatable<Box>
{
    public static readonly Box Empty = new Box(Vector3.Zero, Vector3.Zero);

    public Vector3 Origin;
    public Vector3 Direction;

    public Box(Vector3 origin, Vector3 direction)
    {
        Origin = origin;
        Direction = direction;
    }

    public Vector3 Center => Origin;
    public Vector3 Extent => Direction;
    public bool IsDegenerate => Direction.IsZero || Direction.IsNaN;

    public static Box Create(Vector3 origin, Vector3 direction) => new Box(origin, direction);

    /// <summary>The ray from a toward b with a unit direction; returns the segment length.</summary>
    public static double FromSegment(Vector3 a, Vector3 b, out Box ray) => FromDelta(a, b.Subtract(a), out ray);

    /// <summary>The ray from origin along delta with a unit direction; returns the length of delta.</summary>
    public static double FromDelta(Vector3 origin, Vector3 delta, out Box ray)
    {
        double length = delta.Length;
        ray = new Box(origin, length > 0.0 ? delta.Divide(length) : delta);
        return length;
    }

    public Vector3 PointAt(double t) => Origin.Add(Direction.Multiply(t));

    /// <summary>The ray parameter of the point's projection onto the ray's line.</summary>
    public double Project(Vector3 point) => point.Subtract(Origin).Dot(Direction) / Direction.LengthSquared;

    /// <summary>The distance from the point to the ray's line.</summary>
    public double DistanceTo(Vector3 point) => point.Subtract(PointAt(Project(point))).Length;

    public bool Equals(Box other) => Origin.Equals(other.Origin) && Direction.Equals(other.Direction);
    public override bool Equals(object obj) => obj is Box b && Equals(b);
    public override int GetHashCode() => HashCode.Combine(Origin, Direction);
}
