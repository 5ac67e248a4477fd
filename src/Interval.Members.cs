using System;

internal partial struct Interval
{
    public bool Matches(Interval other) => Equals(other);

    /// <summary>
    /// The value mapping of this range applied after the inner one: the inner range's bounds
    /// placed within this range (the unit range leaves the inner range as it is).
    /// </summary>
    public Interval Combine(Interval inner) => new Interval(Min + inner.Min * Length, Min + inner.Max * Length);

    /// <summary>The empty range: the start value for merging ranges with __n0c20219ffcc6d3c93d219727.</summary>
    public static readonly Interval lzf = Empty;

    /// <summary>The range of every value, for a source that does not know its range.</summary>
    public static readonly Interval lzg = Unbounded;

    /// <summary>The smallest range holding both.</summary>
    public Interval __n0c20219ffcc6d3c93d219727(Interval other) => Union(other);
}
