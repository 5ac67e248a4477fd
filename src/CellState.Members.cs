using System;

internal partial struct CellState
{
    public int Mask
    {
        get { return this.Key.FaceMask; }
    }

    public Orientation Face
    {
        get { return this.Key.Side; }
    }

    Orientation IOrderedValue<CellState>.Kind
    {
        get { return this.Face; }
    }

    bool IOrderedValue<CellState>.IsPositive
    {
        get { return this.IsFull; }
    }

    int IOrderedValue<CellState>.Rank
    {
        get { return this.Mask; }
    }

    int IOrderedValue<CellState>.Precision
    {
        get { return this.Key.Index; }
    }

    public int CompareTo(CellState other)
    {
        return this.Key.CompareTo(other.Key);
    }

    public bool Equals(CellState other)
    {
        return this.Key.Equals(other.Key) && this.Indices == other.Indices && this.Nodes == other.Nodes;
    }

    public void Write(Triangulator2 triangulator, IGridState state)
    {
        this.Key.Write(triangulator, state);
    }
}
