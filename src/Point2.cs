using System;

/// <summary>A 2D point or vector of doubles.</summary>
internal partial struct Point2 : IEquatable<Point2>
{
    public static readonly Point2 Zero = new Point2(0.0, 0.0);
    public static readonly Point2 Undefined = new Point2(double.NaN, double.NaN);
    public static readonly Point2 Invalid = Undefined;
    public static readonly Point2 NaN = Undefined;
    public static readonly Point2 Empty = Undefined;
    public static readonly Point2 Maximum = new Point2(double.MaxValue, double.MaxValue);

    public double X;
    public double Y;

    public Point2(double x, double y)
    {
        X = x;
        Y = y;
    }

    public double LengthSquared => X * X + Y * Y;
    public double Length => Math.Sqrt(LengthSquared);
    public bool IsNaN => double.IsNaN(X) || double.IsNaN(Y);
    public bool IsInvalid => IsNaN;
    public bool IsEmpty => IsNaN;

    public Point2 Add(Point2 p) => new Point2(X + p.X, Y + p.Y);
    public Point2 Add(double x, double y) => new Point2(X + x, Y + y);
    public Point2 Plus(Point2 p) => Add(p);
    public Point2 Offset(double x, double y) => Add(x, y);
    public Point2 Shift(double x, double y) => Add(x, y);
    public Point2 Subtract(Point2 p) => new Point2(X - p.X, Y - p.Y);
    public Point2 Subtract(double x, double y) => new Point2(X - x, Y - y);
    public Point2 Minus(Point2 p) => Subtract(p);
    public Point2 Multiply(double s) => new Point2(X * s, Y * s);
    public Point2 Scale(double s) => Multiply(s);
    public Point2 Scale(double x, double y) => new Point2(X * x, Y * y);
    public Point2 Scaled(double s) => Multiply(s);
    public Point2 Divide(double s) => new Point2(X / s, Y / s);
    public Point2 Negate() => new Point2(-X, -Y);
    public double Dot(Point2 p) => X * p.X + Y * p.Y;
    public double Dot(double x, double y) => X * x + Y * y;

    /// <summary>The z component of the 3D cross product.</summary>
    public double Cross(Point2 p) => X * p.Y - Y * p.X;
    public double Cross(double x, double y) => X * y - Y * x;

    public Point2 Normalize()
    {
        double length = Length;
        return new Point2(X / length, Y / length);
    }

    public bool IsEqual(Point2 p) => X == p.X && Y == p.Y;
    public bool IsCoincident(Point2 p) => MathUtil.AreClose(X, p.X) && MathUtil.AreClose(Y, p.Y);
    public bool ApproxEquals(Point2 p) => IsCoincident(p);

    public static Point2 operator +(Point2 a, Point2 b) => a.Add(b);
    public static Point2 operator -(Point2 a, Point2 b) => a.Subtract(b);
    public static Point2 operator -(Point2 a) => a.Negate();
    public static Point2 operator *(Point2 a, double s) => a.Multiply(s);
    public static Point2 operator *(double s, Point2 a) => a.Multiply(s);
    public static Point2 operator /(Point2 a, double s) => a.Divide(s);
    public static bool operator ==(Point2 a, Point2 b) => a.Equals(b);
    public static bool operator !=(Point2 a, Point2 b) => !a.Equals(b);

    public bool Equals(Point2 other) => X.Equals(other.X) && Y.Equals(other.Y);
    public override bool Equals(object obj) => obj is Point2 p && Equals(p);
    public override int GetHashCode() => HashCode.Combine(X, Y);
    public override string ToString() => "(" + X + ", " + Y + ")";
}
