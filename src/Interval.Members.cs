using System;

internal partial struct Interval
{
    public bool Matches(Interval other) => Equals(other);

    /// <summary>
    /// The value mapping of this range applied after the inner one: the inner range's bounds
    /// placed within this range (the unit range leaves the inner range as it is).
    /// </summary>
    public Interval Combine(Interval inner) => new Interval(Min + inner.Min * Length, Min + inner.Max * Length);
}
