using System;

internal readonly partial struct CubeBounds
{
    /// <summary>The box between two corners given in any order.</summary>
    public static CubeBounds Create(int x1, int y1, int z1, int x2, int y2, int z2) => FromCorners(x1, y1, z1, x2, y2, z2);

    public static CubeBounds Create(Edge corner1, Edge corner2) => FromCorners(corner1, corner2);
}

internal readonly partial struct CubeBounds
{
    /// <summary>The box with the given inclusive minimum and maximum on each axis.</summary>
    public static CubeBounds FromMinMax(int minX, int minY, int minZ, int maxX, int maxY, int maxZ) => new CubeBounds(minX, minY, minZ, maxX, maxY, maxZ);

    /// <summary>The smallest box holding both points.</summary>
    public static CubeBounds Span(Edge first, Edge second) => FromCorners(first, second);
}

internal readonly partial struct CubeBounds
{
    /// <summary>-1 when the boxes are apart, 1 when this box lies within other, otherwise 0 (Relate).</summary>
    public int Compare(CubeBounds other) => Relate(other);
}

internal readonly partial struct CubeBounds
{
    /// <summary>The smallest box holding this box and the point; an empty box becomes the point.</summary>
    public CubeBounds Include(Edge point)
    {
        if (IsEmpty)
            return new CubeBounds(point.X, point.Y, point.Z, point.X, point.Y, point.Z);
        return new CubeBounds(Math.Min(MinX, point.X), Math.Min(MinY, point.Y), Math.Min(MinZ, point.Z),
            Math.Max(MaxX, point.X), Math.Max(MaxY, point.Y), Math.Max(MaxZ, point.Z));
    }

    /// <summary>-1 apart, 1 inside other, 0 overlapping (Relate).</summary>
    public int Classify(CubeBounds other) => Relate(other);

    /// <summary>-1 when the boxes share no point; otherwise 0 or 1 as Relate gives.</summary>
    public int FindIntersection(CubeBounds other) => Relate(other);
}
