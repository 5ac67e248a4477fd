using System;

internal partial struct WrapOrClamp
{
    /// <summary>True when values wrap around with the range as period.</summary>
    public bool IsPeriodic => wrapping;

    /// <summary>True when the range neither wraps nor clamps at either end, so it is unbounded.</summary>
    public bool IsInfinite => !wrapping && !clampLow && !clampHigh;
}
