using System;

/// <summary>A pair of ints: a 2D integer size, point or index pair.</summary>
internal partial struct Size2 : IEquatable<Size2>
{
    public static readonly Size2 Zero = new Size2(0, 0);
    public static readonly Size2 Empty = Zero;
    public int X;
    public int Y;

    public Size2(int x, int y)
    {
        X = x;
        Y = y;
    }

    public int Width => X;
    public int Height => Y;
    public int First => X;
    public int Second => Y;
    public int A => X;
    public int B => Y;
    public int LengthSquared => X * X + Y * Y;

    public Size2 Add(Size2 s) => new Size2(X + s.X, Y + s.Y);
    public Size2 Add(int x, int y) => new Size2(X + x, Y + y);
    public Size2 Subtract(Size2 s) => new Size2(X - s.X, Y - s.Y);
    public Size2 Subtract(int x, int y) => new Size2(X - x, Y - y);
    public Size2 Negate() => new Size2(-X, -Y);
    public Size2 ShiftRight(int bits) => new Size2(X >> bits, Y >> bits);
    public Size2 ShiftLeft(int bits) => new Size2(X << bits, Y << bits);
    public int Dot(Size2 s) => X * s.X + Y * s.Y;
    public Size2 Max(Size2 s) => new Size2(Math.Max(X, s.X), Math.Max(Y, s.Y));
    public Size2 Max(int x, int y) => new Size2(Math.Max(X, x), Math.Max(Y, y));
    public Size2 Min(int x, int y) => new Size2(Math.Min(X, x), Math.Min(Y, y));

    public static Size2 operator +(Size2 a, Size2 b) => a.Add(b);
    public static Size2 operator -(Size2 a, Size2 b) => a.Subtract(b);
    public static bool operator ==(Size2 a, Size2 b) => a.Equals(b);
    public static bool operator !=(Size2 a, Size2 b) => !a.Equals(b);

    public bool Equals(Size2 other) => X == other.X && Y == other.Y;
    public override bool Equals(object obj) => obj is Size2 s && Equals(s);
    public override int GetHashCode() => HashCode.Combine(X, Y);
    public override string ToString() => X + "x" + Y;
}
