/*
 * Sets target.Scalar from where map sends 0 and 1 back. With a slope, it is the negated inverse of
 * 0 if the inverse of 1 is larger, else the inverse of 0 itself. Without a slope, it is 0.
 */
using System.Runtime.CompilerServices;

internal static class RangeExtensions
{
    public static void SetRange(this RangeTarget target, UnitMap map)
    {
        if (map.HasSlope)
        {
            double upper = map.Invert(1.0);
            double lower = map.Invert(0.0);
            if (upper > lower)
            {
                target.Scalar = -lower;
                return;
            }
            target.Scalar = lower;
            return;
        }
        else
        {
            target.Scalar = 0.0;
        }
    }
}
