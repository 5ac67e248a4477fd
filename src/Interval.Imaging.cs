/// <summary>The name the TIFF reader uses to build a value range.</summary>
internal partial struct Interval
{
    /// <summary>The interval from <paramref name="min"/> to <paramref name="max"/>.</summary>
    public static Interval lzn(double min, double max) => new Interval(min, max);
}
