using System;

/// <summary>A 2D vector of longs.</summary>
internal partial struct LongVector2 : IEquatable<LongVector2>
{
    public long X;
    public long Y;

    public LongVector2(long x, long y)
    {
        X = x;
        Y = y;
    }

    public long mjm => X;
    public long mjn => Y;

    public LongVector2 Add(LongVector2 v) => new LongVector2(X + v.X, Y + v.Y);
    public LongVector2 Subtract(LongVector2 v) => new LongVector2(X - v.X, Y - v.Y);

    public bool Equals(LongVector2 other) => X == other.X && Y == other.Y;
    public override bool Equals(object obj) => obj is LongVector2 v && Equals(v);
    public override int GetHashCode() => HashCode.Combine(X, Y);
}
