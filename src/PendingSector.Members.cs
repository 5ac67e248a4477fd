using System;

internal partial struct PendingSector
{
    Orientation IOrderedValue<PendingSector>.Kind
    {
        get { return this.Kind; }
    }

    bool IOrderedValue<PendingSector>.IsPositive
    {
        get { return this.IsNull; }
    }

    int IOrderedValue<PendingSector>.Rank
    {
        get { return this.Depth; }
    }

    int IOrderedValue<PendingSector>.Precision
    {
        get { return this.Priority; }
    }
}
