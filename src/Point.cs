using System;

/// <summary>A half-open range [Start, End) of ints.</summary>
internal partial struct Point : IEquatable<Point>
{
    public static readonly Point Empty = new Point(0, 0);
    public static readonly Point None = Empty;
    public static readonly Point Zero = Empty;
    public static readonly Point Full = new Point(0, int.MaxValue);
    public static readonly Point All = Full;
    /// <summary>The location of a node whose source range is not known.</summary>
    public static readonly Point Unknown = Empty;

    public int Start;
    public int End;

    public Point(int start, int end)
    {
        Start = start;
        End = end;
    }

    public int X => Start;
    public int Y => End;
    public int Min => Start;
    public int Count => End - Start;
    public int Length => End - Start;
    public bool IsEmpty => End <= Start;

    public static Point Create(int start, int end) => new Point(start, end);
    public static Point FromRange(int start, int end) => new Point(start, end);
    public static Point FromTo(int start, int end) => new Point(start, end);
    public static Point Of(int start, int end) => new Point(start, end);

    /// <summary>The range spanning both values, in either order.</summary>
    public static Point Between(int a, int b) => a <= b ? new Point(a, b) : new Point(b, a);

    public bool Contains(int value) => value >= Start && value < End;
    public Point Intersect(Point other) => new Point(Math.Max(Start, other.Start), Math.Min(End, other.End));

    /// <summary>The smallest range covering both; an empty range adds nothing.</summary>
    public Point Union(Point other)
    {
        if (IsEmpty)
            return other;
        if (other.IsEmpty)
            return this;
        return new Point(Math.Min(Start, other.Start), Math.Max(End, other.End));
    }

    public Point Include(int value) => IsEmpty ? new Point(value, value + 1) : new Point(Math.Min(Start, value), Math.Max(End, value + 1));

    public bool Equals(Point other) => Start == other.Start && End == other.End;
    public override bool Equals(object obj) => obj is Point p && Equals(p);
    public override int GetHashCode() => HashCode.Combine(Start, End);
    public override string ToString() => "[" + Start + ", " + End + ")";
}
