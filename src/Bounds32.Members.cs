using System;
using static MathUtil;

internal readonly partial struct Bounds32
{
    /// <summary>The smallest box holding this box and the point.</summary>
    public Bounds32 Expand(Vector3 point)
        => new Bounds32(Min(point.X, MinX), Min(point.Y, MinY), Min(point.Z, MinZ), Max(point.X, MaxX), Max(point.Y, MaxY), Max(point.Z, MaxZ));

    public Bounds32 Include(Vector3 point) => Expand(point);

    /// <summary>-1 when disjoint, 1 when this lies inside other, 0 otherwise.</summary>
    public int Classify(Bounds32 other) => Relate(other);

    /// <summary>The smallest box holding both boxes; Inverted is the neutral start value.</summary>
    public Bounds32 Union(Bounds32 other)
        => new Bounds32(Min(other.MinX, MinX), Min(other.MinY, MinY), Min(other.MinZ, MinZ), Max(other.MaxX, MaxX), Max(other.MaxY, MaxY), Max(other.MaxZ, MaxZ));

    public static readonly IDeserializer<Bounds32> Serializer = new DoubleBox3Formatter();
}

internal readonly partial struct Bounds32
{
    /// <summary>The empty box, the mesher's default clip setting (same as Empty).</summary>
    public static readonly Bounds32 Default = default(Bounds32);
}
