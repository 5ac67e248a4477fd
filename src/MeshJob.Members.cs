using System;

internal partial struct MeshJob
{
    Orientation IOrderedValue<MeshJob>.Kind
    {
        get { return this.Side; }
    }

    bool IOrderedValue<MeshJob>.IsPositive
    {
        get { return this.IsRoot; }
    }

    int IOrderedValue<MeshJob>.Rank
    {
        get { return this.FaceMask; }
    }

    int IOrderedValue<MeshJob>.Precision
    {
        get { return this.Index; }
    }
}
