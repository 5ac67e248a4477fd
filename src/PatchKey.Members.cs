using System;

/// <summary>
/// The key of one tile: cube face, level and tile column/row. Packed into a long as face (bits
/// 51..53), level (46..50), row (23..45) and column (0..22), so that it fits the 54-bit page
/// offset of a DataCache key; a valid packed key is never negative.
/// </summary>
internal partial struct PatchKey : IEquatable<PatchKey>
{
    public readonly Orientation Face;
    public readonly int Level;
    public readonly int X;
    public readonly int Y;

    /// <summary>The key that stands for every tile of every face (level -1 matches all).</summary>
    public static readonly PatchKey All = new PatchKey(Orientation.Any, -1, 0, 0);
    public static readonly PatchKey Any = All;
    /// <summary>No tile; also the parent of a face root.</summary>
    public static readonly PatchKey Empty = new PatchKey(Orientation.None, -1, -1, -1);

    public PatchKey(Orientation face, int level, int x, int y)
    {
        Face = face;
        Level = level;
        X = x;
        Y = y;
    }

    public Orientation Orientation => Face;

    /// <summary>True past the root: the key has no tile (the parent of a level-0 key).</summary>
    public bool IsPastRoot => Level < 0;

    /// <summary>True when the column and row lie inside the face at this level.</summary>
    public bool IsOnFace => Level >= 0 && X >= 0 && Y >= 0 && X < 1 << Level && Y < 1 << Level;

    /// <summary>The parent key; a level-0 key has Empty as parent.</summary>
    public PatchKey Parent() => Level <= 0 ? Empty : new PatchKey(Face, Level - 1, X >> 1, Y >> 1);

    /// <summary>Child 0..3, ordered top-left, top-right, bottom-left, bottom-right.</summary>
    public PatchKey Child(int index) => new PatchKey(Face, Level + 1, (X << 1) + (index & 1), (Y << 1) + (index >> 1 & 1));

    public long Pack() => Of(Face, Level, X, Y);

    public static long Of(Orientation face, int level, int x, int y) =>
        (long)face << 51 | (long)level << 46 | (long)y << 23 | (long)x;

    public static PatchKey Of(long packed) =>
        new PatchKey((Orientation)(int)(packed >> 51 & 7), (int)(packed >> 46 & 31), (int)(packed & 0x7FFFFF), (int)(packed >> 23 & 0x7FFFFF));

    public static PatchKey FromPacked(long packed) => Of(packed);

    /// <summary>True when the other key is this tile or one of its descendants (All matches every tile).</summary>
    public bool Includes(PatchKey other)
    {
        if (Level < 0)
        {
            return true;
        }
        if (other.Face != Face || other.Level < Level)
        {
            return false;
        }
        int shift = other.Level - Level;
        return other.X >> shift == X && other.Y >> shift == Y;
    }

    /// <summary>
    /// Maps a key past the face edge onto the neighbouring face. The result is the transform that
    /// turns the neighbour tile's pixels into this face's frame (None when the key is on its face).
    /// </summary>
    public ErrorCode Normalize(out PatchKey key)
    {
        if (IsOnFace || Level < 0)
        {
            key = this;
            return ErrorCode.None;
        }
        // Four cube units per tile: the centre (4x + 2) and a point just right of it stay in one tile.
        int size = 4 << Level;
        Edge centre = CubemapMath.FaceToCube(4 * X + 2, 4 * Y + 2, Face, size);
        Edge right = CubemapMath.FaceToCube(4 * X + 3, 4 * Y + 2, Face, size);
        if (centre.X < 0 || right.X < 0)
        {
            key = Empty;
            return ErrorCode.None;
        }
        CubeCoord at = CubemapMath.IntVectorToCubeCoord(centre, size);
        CubeCoord step = CubemapMath.IntVectorToFaceCoord(right, at.Face, size);
        key = new PatchKey(at.Face, Level, at.X >> 2, at.Y >> 2);
        int du = step.X - at.X, dv = step.Y - at.Y;
        if (dv > 0)
        {
            return ErrorCode.Rotate270;
        }
        if (dv < 0)
        {
            return ErrorCode.Rotate90;
        }
        return du < 0 ? ErrorCode.Rotate180 : ErrorCode.None;
    }

    public ErrorCode Wrap(out PatchKey key) => Normalize(out key);

    public bool Equals(PatchKey other) => Face == other.Face && Level == other.Level && X == other.X && Y == other.Y;

    public override bool Equals(object obj) => obj is PatchKey other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Face, Level, X, Y);

    public override string ToString() => CubemapMath.FaceName(Face) + "/" + Level + "/" + X + "/" + Y;
}

internal partial struct PatchKey
{
    /// <summary>The key of the sample at an integer cube point, on a cube of size samples per edge (2^n + 1): level n.</summary>
    public static PatchKey Create(Edge point, int size)
    {
        CubeCoord at = CubemapMath.IntVectorToCubeCoord(point, size);
        return new PatchKey(at.Face, MathUtil.Log2((long)(size - 1)), at.X, at.Y);
    }
}
