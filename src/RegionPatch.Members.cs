using System;

internal partial struct RegionPatch
{
    public int FaceMask
    {
        get { return this.job.FaceMask; }
    }

    public Orientation Side
    {
        get { return this.job.Side; }
    }

    Orientation IOrderedValue<RegionPatch>.Kind
    {
        get { return this.Side; }
    }

    bool IOrderedValue<RegionPatch>.IsPositive
    {
        get { return this.IsRoot; }
    }

    int IOrderedValue<RegionPatch>.Rank
    {
        get { return this.FaceMask; }
    }

    int IOrderedValue<RegionPatch>.Precision
    {
        get { return this.job.Index; }
    }

    public int CompareTo(RegionPatch other)
    {
        return this.job.CompareTo(other.job);
    }

    public bool Equals(RegionPatch other)
    {
        return this.job.Equals(other.job) && this.tree == other.tree && this.level == other.level
            && this.childIndex == other.childIndex && this.mask == other.mask;
    }

    public void Write(Triangulator2 triangulator, IGridState state)
    {
        this.job.Write(triangulator, state);
    }
}
