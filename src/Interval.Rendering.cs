internal partial struct Interval
{
    /// <summary>The far end of a depth range (its maximum).</summary>
    public double Far => Max;

    /// <summary>The interval holding the one value.</summary>
    public static Interval Point(double value) => new Interval(value, value);
}
