using System;

internal partial struct Point2
{
    /// <summary>The point with X and Y scaled separately.</summary>
    public Point2 Scaled(double sx, double sy) => new Point2(X * sx, Y * sy);
}
