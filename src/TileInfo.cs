/*
 * Immutable per-tile record of child reference count, state and revision slot. WithState, WithSlot
 * and AddRefs return modified copies, and Equals compares all three fields.
 */
using System;

[Tag, Flag]
internal struct TileInfo : IEquatable<TileInfo>
{
    public static readonly TileInfo Empty = new TileInfo(0, Result.Nothing, 0);

    /// <summary>
    /// The pyramid layer keeps this equal to the number of present child tiles.
    /// </summary>
    public readonly int Refs;

    public readonly Result State;

    public readonly int Slot;

    [Skip]
    public bool Equals(TileInfo other)
    {
        return this.Refs == other.Refs && this.State == other.State && this.Slot == other.Slot;
    }

    [HotPath]
    public TileInfo WithState(Result state)
    {
        return new TileInfo(this.Refs, state, this.Slot);
    }

    [HotPath]
    public TileInfo WithSlot(int slot)
    {
        return new TileInfo(this.Refs, this.State, slot);
    }

    [HotPath]
    public TileInfo AddRefs(int count)
    {
        return new TileInfo(this.Refs + count, this.State, this.Slot);
    }

    internal TileInfo(int refs, Result state, int slot)
    {
        this.Refs = refs;
        this.State = state;
        this.Slot = slot;
    }
}
