using System;

internal partial struct Point2
{
    /// <summary>The point with X and Y scaled separately.</summary>
    public Point2 Scaled(double sx, double sy) => new Point2(X * sx, Y * sy);

    /// <summary>The smaller of each coordinate.</summary>
    public Point2 Min(Point2 p) => new Point2(Math.Min(X, p.X), Math.Min(Y, p.Y));

    /// <summary>The larger of each coordinate.</summary>
    public Point2 Max(Point2 p) => new Point2(Math.Max(X, p.X), Math.Max(Y, p.Y));

    /// <summary>Both coordinates rounded down.</summary>
    public Point2 Floor() => new Point2(Math.Floor(X), Math.Floor(Y));

    /// <summary>Both coordinates rounded up.</summary>
    public Point2 Ceiling() => new Point2(Math.Ceiling(X), Math.Ceiling(Y));
}

internal partial struct Point2
{
    /// <summary>True when the two points coincide within rounding, as endpoints of one segment.</summary>
    public bool IntersectsLinear(Point2 p) => IsCoincident(p);
}

internal partial struct Point2
{
    public static readonly IDeserializer<Point2> Serializer = new DoubleVector2Serializer();
}
