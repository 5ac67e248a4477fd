using System;

internal partial struct SampleEntry
{
    public int EdgeMask
    {
        get { return this.Cell.FaceMask; }
    }

    public Orientation Direction
    {
        get { return this.Cell.Side; }
    }

    Orientation IOrderedValue<SampleEntry>.Kind
    {
        get { return this.Direction; }
    }

    bool IOrderedValue<SampleEntry>.IsPositive
    {
        get { return this.IsTerminal; }
    }

    int IOrderedValue<SampleEntry>.Rank
    {
        get { return this.EdgeMask; }
    }

    int IOrderedValue<SampleEntry>.Precision
    {
        get { return this.Cell.Index; }
    }

    public int CompareTo(SampleEntry other)
    {
        return this.Cell.CompareTo(other.Cell);
    }

    public bool Equals(SampleEntry other)
    {
        return this.Cell.Equals(other.Cell) && this.IsLeaf == other.IsLeaf && this.Slot == other.Slot
            && this.Bits.X == other.Bits.X && this.Bits.Y == other.Bits.Y && this.Bits.Z == other.Bits.Z && this.Bits.W == other.Bits.W;
    }

    public void Write(Triangulator2 triangulator, IGridState state)
    {
        this.Cell.Write(triangulator, state);
    }
}
