using System;

/// <summary>A 3D vector of doubles.</summary>
internal partial struct Vector3 : IEquatable<Vector3>
{
    public static readonly Vector3 Zero = new Vector3(0.0, 0.0, 0.0);
    public static readonly Vector3 Undefined = new Vector3(double.NaN, double.NaN, double.NaN);
    public static readonly Vector3 Invalid = Undefined;
    public static readonly Vector3 NaN = Undefined;
    public static readonly Vector3 Maximum = Undefined;

    public double X;
    public double Y;
    public double Z;

    public Vector3(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public double LengthSquared => X * X + Y * Y + Z * Z;
    public double Length => Math.Sqrt(LengthSquared);
    public bool IsNaN => double.IsNaN(X) || double.IsNaN(Y) || double.IsNaN(Z);
    public bool IsInvalid => IsNaN;
    public bool IsUndefined => IsNaN;
    public bool IsZero => X == 0.0 && Y == 0.0 && Z == 0.0;

    public Vector3 Add(Vector3 v) => new Vector3(X + v.X, Y + v.Y, Z + v.Z);
    public Vector3 Add(double x, double y, double z) => new Vector3(X + x, Y + y, Z + z);
    public Vector3 Subtract(Vector3 v) => new Vector3(X - v.X, Y - v.Y, Z - v.Z);
    public Vector3 Subtract(double x, double y, double z) => new Vector3(X - x, Y - y, Z - z);
    public Vector3 Minus(Vector3 v) => Subtract(v);
    public Vector3 Multiply(double s) => new Vector3(X * s, Y * s, Z * s);
    public Vector3 Multiply(Vector3 v) => new Vector3(X * v.X, Y * v.Y, Z * v.Z);
    public Vector3 Scale(double s) => Multiply(s);
    public Vector3 Scale(double x, double y, double z) => new Vector3(X * x, Y * y, Z * z);
    public Vector3 Divide(double s) => new Vector3(X / s, Y / s, Z / s);
    public Vector3 Divide(Vector3 v) => new Vector3(X / v.X, Y / v.Y, Z / v.Z);
    public Vector3 Negate() => new Vector3(-X, -Y, -Z);
    /// <summary>The additive inverse: LinearVectorFunction.Divide (the Sub op code) subtracts by adding it.</summary>
    public Vector3 Reciprocal() => Negate();
    public double Dot(Vector3 v) => X * v.X + Y * v.Y + Z * v.Z;
    public double Dot(double x, double y, double z) => X * x + Y * y + Z * z;
    public Vector3 Cross(Vector3 v) => new Vector3(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
    public Vector3 Min(Vector3 v) => new Vector3(Math.Min(X, v.X), Math.Min(Y, v.Y), Math.Min(Z, v.Z));
    public Vector3 Floor() => new Vector3(Math.Floor(X), Math.Floor(Y), Math.Floor(Z));
    public Vector3 Ceiling() => new Vector3(Math.Ceiling(X), Math.Ceiling(Y), Math.Ceiling(Z));
    public Vector3 Copy() => this;

    /// <summary>The unit vector of the same direction (NaN for the zero vector).</summary>
    public Vector3 Normalized()
    {
        double length = Length;
        return new Vector3(X / length, Y / length, Z / length);
    }

    public Vector3 Normalize() => Normalized();

    /// <summary>The point at fraction t from this point to the other.</summary>
    public Vector3 Interpolate(Vector3 other, double t) => new Vector3(X + (other.X - X) * t, Y + (other.Y - Y) * t, Z + (other.Z - Z) * t);

    public bool IsExactly(double x, double y, double z) => X == x && Y == y && Z == z;
    public bool ApproxEquals(Vector3 v) => MathUtil.AreClose(X, v.X) && MathUtil.AreClose(Y, v.Y) && MathUtil.AreClose(Z, v.Z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => a.Add(b);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a.Subtract(b);
    public static Vector3 operator -(Vector3 a) => a.Negate();
    public static Vector3 operator *(Vector3 a, double s) => a.Multiply(s);
    public static Vector3 operator *(double s, Vector3 a) => a.Multiply(s);
    public static Vector3 operator /(Vector3 a, double s) => a.Divide(s);
    public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
    public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);

    public bool Equals(Vector3 other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
    public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
    public override int GetHashCode() => HashCode.Combine(X, Y, Z);
    public override string ToString() => "(" + X + ", " + Y + ", " + Z + ")";
}
