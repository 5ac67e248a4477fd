using System;

/// <summary>A closed range [Min, Max] of doubles; empty when Min is greater than Max.</summary>
internal partial struct Interval : IEquatable<Interval>
{
    public static readonly Interval Empty = new Interval(double.PositiveInfinity, double.NegativeInfinity);
    public static readonly Interval Unit = new Interval(0.0, 1.0);
    public static readonly Interval Unbounded = new Interval(double.NegativeInfinity, double.PositiveInfinity);
    public static readonly Interval All = Unbounded;
    public static readonly Interval Default = Unit;

    public double Min;
    public double Max;

    public Interval(double min, double max)
    {
        Min = min;
        Max = max;
    }

    public double Start => Min;
    public double End => Max;
    public double Lower => Min;
    public double Upper => Max;
    public double Minimum => Min;
    public double Maximum => Max;
    public double Length => Max - Min;
    public bool IsEmpty => !(Min <= Max);

    public static Interval Create(double min, double max) => new Interval(min, max);
    public static Interval FromBounds(double min, double max) => new Interval(min, max);
    public static Interval FromRange(double min, double max) => new Interval(min, max);
    public static Interval Of(double value) => new Interval(value, value);
    public static Interval Of(double a, double b) => Between(a, b);

    /// <summary>The interval spanning both values, in either order.</summary>
    public static Interval Between(double a, double b) => a <= b ? new Interval(a, b) : new Interval(b, a);

    public Interval Include(double value) => new Interval(Math.Min(Min, value), Math.Max(Max, value));
    public Interval Union(Interval other) => new Interval(Math.Min(Min, other.Min), Math.Max(Max, other.Max));
    public Interval Intersect(Interval other) => new Interval(Math.Max(Min, other.Min), Math.Min(Max, other.Max));
    public bool Overlaps(Interval other) => Min <= other.Max && other.Min <= Max;
    public bool Contains(double value) => value >= Min && value <= Max;
    public double Clamp(double value) => value < Min ? Min : value > Max ? Max : value;
    public bool IsSameAs(Interval other) => Equals(other);

    public bool Equals(Interval other) => Min.Equals(other.Min) && Max.Equals(other.Max);
    public override bool Equals(object obj) => obj is Interval i && Equals(i);
    public override int GetHashCode() => HashCode.Combine(Min, Max);
    public override string ToString() => "[" + Min + ", " + Max + "]";
}
