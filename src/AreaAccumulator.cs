/// <summary>
/// Sums the areas of all rectangles given to <see cref="Add"/>.
/// </summary>
internal sealed class AreaAccumulator : IMatchTest<CubemapRect>
{
    /// <summary>
    /// The sum of the areas so far.
    /// </summary>
    private long total;

    public long Total
    {
        get
        {
            return total;
        }
    }

    public bool Add(CubemapRect rect)
    {
        // The widening to long happens before the multiply, so large rectangles do not overflow
        // int.
        total += (long)rect.Width * rect.Height;
        return true;
    }
}
