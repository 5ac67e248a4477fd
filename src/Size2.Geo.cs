using System;

internal partial struct Size2
{
    /// <summary>The Manhattan length |X| + |Y|: a one-cell diagonal has length 2 (ToastQuadtree's leaf test).</summary>
    public double Length => Math.Abs((double)X) + Math.Abs((double)Y);
}
