using System;

/// <summary>A bounding sphere: a center and a radius; a negative radius is empty.</summary>
internal partial struct Bounds3 : IEquatable<Bounds3>
{
    public static readonly Bounds3 Empty = new Bounds3(Vector3.Zero, -1.0);
    public static readonly Bounds3 Zero = new Bounds3(Vector3.Zero, 0.0);

    public Vector3 Center;
    public double Radius;

    public Bounds3(Vector3 center, double radius)
    {
        Center = center;
        Radius = radius;
    }

    /// <summary>A sphere of the given radius around the origin.</summary>
    public Bounds3(double radius) : this(Vector3.Zero, radius)
    {
    }

    public bool IsEmpty => Radius < 0.0;

    /// <summary>The smallest sphere holding this sphere and the point.</summary>
    public Bounds3 Include(Vector3 point)
    {
        if (IsEmpty)
            return new Bounds3(point, 0.0);
        Vector3 delta = point.Subtract(Center);
        double distance = delta.Length;
        if (distance <= Radius)
            return this;
        double radius = (Radius + distance) * 0.5;
        return new Bounds3(Center.Add(delta.Multiply((radius - Radius) / distance)), radius);
    }

    /// <summary>The smallest sphere holding both spheres.</summary>
    public Bounds3 Union(Bounds3 other)
    {
        if (other.IsEmpty)
            return this;
        if (IsEmpty)
            return other;
        Vector3 delta = other.Center.Subtract(Center);
        double distance = delta.Length;
        if (distance + other.Radius <= Radius)
            return this;
        if (distance + Radius <= other.Radius)
            return other;
        double radius = (distance + Radius + other.Radius) * 0.5;
        return new Bounds3(Center.Add(delta.Multiply((radius - Radius) / distance)), radius);
    }

    public bool Equals(Bounds3 other) => Center.Equals(other.Center) && Radius.Equals(other.Radius);
    public override bool Equals(object obj) => obj is Bounds3 b && Equals(b);
    public override int GetHashCode() => HashCode.Combine(Center, Radius);
}
