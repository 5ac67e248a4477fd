/// <summary>
/// Wraps or clamps values to the range <c>[0, maximum]</c>.
/// </summary>
[Tag]
[Flag]
[Inline]
internal partial struct WrapOrClamp
{
    private readonly bool clampHigh;
    private readonly bool clampLow;
    private readonly double period;
    private readonly int maximum;
    private readonly bool wrapping;

    private WrapOrClamp(int maximum,
                bool wrap, bool clampLow, bool clampHigh)
    {
        this.maximum = maximum;
        this.wrapping = wrap;
        this.clampLow = clampLow;
        this.clampHigh = clampHigh;
        this.period = maximum;
    }

    public bool IsWrapping => wrapping;



    /// <summary>
    /// Creates a non-wrapping range with optional clamping at both ends.
    /// </summary>
    [Factory]
    public static WrapOrClamp Create(
      int maximum,
      bool clampLow = true,
      bool clampHigh = true)
    {
        return new WrapOrClamp(maximum, false, clampLow, clampHigh);
    }

    /// <summary>
    /// Creates a non-wrapping range without clamping.
    /// </summary>
    [Factory]
    public static WrapOrClamp CreateNonWrapping(int maximum)
    {
        return new WrapOrClamp(maximum, false, false, false);
    }

    /// <summary>
    /// Creates a wrapping range.
    /// </summary>
    [Factory]
    public static WrapOrClamp CreateWrapping(int maximum)
    {
        return new WrapOrClamp(maximum, true, false, false);
    }

    /// <summary>
    /// Maps a value into [0, maximum]. Negative input wraps, clamps to 0, or returns -1 when that
    /// end is not clamped; input above maximum wraps, clamps to maximum, or returns -1.
    /// </summary>
    public double Normalize(double angle)
    {
        if (angle < 0d)
        {
            if (!wrapping)
            {
                return clampLow ? 0 : -1;
            }

            // The remainder keeps the sign of the dividend, so a negative result is shifted up by
            // one period. For example, -30 with period 360 becomes 330.
            if ((angle = MathUtil.Remainder(angle, period)) < 0d) { angle += period; }

            return angle;
        }

        if (angle > maximum)
        {
            if (!wrapping)
            {
                return clampHigh ? period : -1;
            }

            // An exact multiple maps to maximum rather than 0, so 720 with period 360 gives 360.
            return ((angle = MathUtil.Remainder(angle, period)) == 0d) ? period : angle;
        }

        return angle;
    }
}
