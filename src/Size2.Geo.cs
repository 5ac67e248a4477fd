using System;

internal partial struct Size2
{
    /// <summary>The Euclidean length of (X, Y).</summary>
    public double Length => Math.Sqrt((double)X * X + (double)Y * Y);
}
