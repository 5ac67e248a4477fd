using System;

/// <summary>A 2D vector of floats.</summary>
internal partial struct Vector2f : IEquatable<Vector2f>
{
    public static readonly Vector2f Zero = new Vector2f(0f, 0f);
    public static readonly Vector2f One = new Vector2f(1f, 1f);
    public static readonly Vector2f Empty = new Vector2f(float.NaN, float.NaN);

    public float X;
    public float Y;

    public Vector2f(float x, float y)
    {
        X = x;
        Y = y;
    }

    public bool IsInvalid => float.IsNaN(X) || float.IsNaN(Y);

    public Vector2f Add(Vector2f v) => new Vector2f(X + v.X, Y + v.Y);
    public Vector2f Subtract(Vector2f v) => new Vector2f(X - v.X, Y - v.Y);
    public Vector2f Negate() => new Vector2f(-X, -Y);
    public Vector2f Round() => new Vector2f(MathF.Round(X), MathF.Round(Y));

    public bool Equals(Vector2f other) => X.Equals(other.X) && Y.Equals(other.Y);
    public override bool Equals(object obj) => obj is Vector2f v && Equals(v);
    public override int GetHashCode() => HashCode.Combine(X, Y);
}
