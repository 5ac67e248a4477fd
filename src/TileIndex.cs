/*
 * A tile address of three integers, equal when X, Y and Z all match.
 */
using System;

[Tag]
[Flag]
[Inline]
struct TileIndex : IEquatable<TileIndex>{
    public readonly int X;
    public readonly int Y;
    public readonly int Z;

    public bool Equals(TileIndex other) {
        return X == other.X && Y == other.Y && Z == other.Z;
    }
}
