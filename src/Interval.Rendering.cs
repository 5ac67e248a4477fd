internal partial struct Interval
{
    /// <summary>The far end of a depth range (its maximum).</summary>
    public double Far => Max;
}
