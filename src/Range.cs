using System;

/// <summary>
/// A closed range [Min, Max] of floats. Empty has Min above Max, so adding values to it gathers the
/// extent of a set of samples.
/// </summary>
internal readonly partial struct Range : IEquatable<Range>
{
    public static readonly Range Empty = new Range(float.PositiveInfinity, float.NegativeInfinity);
    public static readonly Range Unit = new Range(0f, 1f);
    public static readonly Range Unbounded = new Range(float.NegativeInfinity, float.PositiveInfinity);
    public static readonly Range NonNegative = new Range(0f, float.PositiveInfinity);

    public readonly float Min;
    public readonly float Max;

    public Range(float min, float max)
    {
        Min = min;
        Max = max;
    }

    public static Range Between(float min, float max) => new Range(min, max);

    /// <summary>The midpoint of the range.</summary>
    public float Mean => (Min + Max) * 0.5f;

    /// <summary>The spread around <see cref="Mean"/>: half the width, so (v - Mean) / Variance maps the range onto [-1, 1].</summary>
    public float Variance => (Max - Min) * 0.5f;

    /// <summary>The smallest range holding this one and the value.</summary>
    public Range Add(float value) => new Range(Math.Min(Min, value), Math.Max(Max, value));

    /// <summary>The value moved into the range; NaN stays NaN.</summary>
    public float Clamp(float value) => value < Min ? Min : value > Max ? Max : value;

    public bool Equals(Range other) => Min.Equals(other.Min) && Max.Equals(other.Max);

    public override bool Equals(object obj) => obj is Range other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Min, Max);

}
