using System;
using static MathUtil;

internal readonly partial struct Bounds32
{
    /// <summary>The smallest box holding this box and the point.</summary>
    public Bounds32 Expand(Vector3 point)
        => new Bounds32(Min(point.X, MinX), Min(point.Y, MinY), Min(point.Z, MinZ), Max(point.X, MaxX), Max(point.Y, MaxY), Max(point.Z, MaxZ));

    public Bounds32 Include(Vector3 point) => Expand(point);
}
