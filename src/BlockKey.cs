/*
 * Identifies a rendered block by face transform, side, level, column and row; equality compares
 * all five fields, the hash folds them together with multiplier 397, and IsOrigin marks level
 * zero.
 */
using System;
[Tag]
[Flag]
partial struct BlockKey : IEquatable<BlockKey>
{
    public readonly static BlockKey Empty;
    public readonly ErrorCode Face;
    public readonly Orientation Side;
    public readonly int Level;
    public readonly int Column;
    public readonly int Row;
    public bool IsOrigin
    {
        get
        {
            return Level == 0;
        }
    }
    [Skip]
    public bool Equals(BlockKey other)
    {
        return Side == other.Side && Column == other.Column && Row == other.Row && Level == other.Level && Face == other.Face;
    }
    [Skip]
    public override int GetHashCode()
    {
        return ((((int)Side * 397 ^ Level) * 397 ^ Column) * 397 ^ Row) * 397 ^ (int)Face;
    }
}
