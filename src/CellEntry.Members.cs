using System;

internal partial struct CellEntry
{
    public int Mask
    {
        get { return this.Tile.FaceMask; }
    }

    public Orientation Face
    {
        get { return this.Tile.Side; }
    }

    Orientation IOrderedValue<CellEntry>.Kind
    {
        get { return this.Face; }
    }

    bool IOrderedValue<CellEntry>.IsPositive
    {
        get { return this.IsInvalid; }
    }

    int IOrderedValue<CellEntry>.Rank
    {
        get { return this.Mask; }
    }

    int IOrderedValue<CellEntry>.Precision
    {
        get { return this.Tile.Index; }
    }

    public int CompareTo(CellEntry other)
    {
        int result = this.Tile.CompareTo(other.Tile);
        return result != 0 ? result : this.Payload.CompareTo(other.Payload);
    }

    public bool Equals(CellEntry other)
    {
        return this.Tile.Equals(other.Tile) && this.Level == other.Level && this.Payload.Equals(other.Payload);
    }

    public void Write(Triangulator2 triangulator, IGridState state)
    {
        this.Tile.Write(triangulator, state);
    }
}
