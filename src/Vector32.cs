using System;

/// <summary>A 3D vector of floats.</summary>
internal partial struct Vector32 : IEquatable<Vector32>
{
    public static readonly Vector32 Zero = new Vector32(0f, 0f, 0f);
    public static readonly Vector32 Undefined = new Vector32(float.NaN, float.NaN, float.NaN);
    public static readonly Vector32 Empty = Undefined;
    public static readonly Vector32 Default = Zero;

    public float X;
    public float Y;
    public float Z;

    public Vector32(float x, float y, float z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public bool IsInvalid => float.IsNaN(X) || float.IsNaN(Y) || float.IsNaN(Z);
    public bool IsUndefined => IsInvalid;
    public float Length => MathF.Sqrt(X * X + Y * Y + Z * Z);

    public Vector32 Add(Vector32 v) => new Vector32(X + v.X, Y + v.Y, Z + v.Z);
    public Vector32 Subtract(Vector32 v) => new Vector32(X - v.X, Y - v.Y, Z - v.Z);
    public float Dot(Vector32 v) => X * v.X + Y * v.Y + Z * v.Z;

    public Vector32 Normalized()
    {
        float length = Length;
        return new Vector32(X / length, Y / length, Z / length);
    }

    /// <summary>The angle in radians between this vector and another.</summary>
    public float AngleTo(Vector32 v) => MathF.Acos(Math.Clamp(Dot(v) / (Length * v.Length), -1f, 1f));

    public bool Equals(Vector32 other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
    public override bool Equals(object obj) => obj is Vector32 v && Equals(v);
    public override int GetHashCode() => HashCode.Combine(X, Y, Z);
}
