using System;

internal partial struct DatasetId
{
    public bool Equals(DatasetId other)
    {
        return Guid == other.Guid && Revision == other.Revision;
    }

    public override bool Equals(object obj)
    {
        return obj is DatasetId other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Guid, Revision);
    }

    /// <summary>Orders by guid (high, then low half), then by revision.</summary>
    public int CompareTo(DatasetId other)
    {
        int result = Guid.High.CompareTo(other.Guid.High);
        if (result == 0)
        {
            result = Guid.Low.CompareTo(other.Guid.Low);
        }
        return result != 0 ? result : Revision.CompareTo(other.Revision);
    }

    public static bool operator ==(DatasetId a, DatasetId b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(DatasetId a, DatasetId b)
    {
        return !a.Equals(b);
    }

    public override string ToString()
    {
        return Guid + "#" + Revision;
    }
}

internal sealed partial class DatasetIdSerializer
{
    public override ConfigValue Serialize(DatasetId id)
    {
        return _nodeType.CreateValue().NewInstance().SetString("guid", id.Guid.ToString()).SetLong("revision", id.Revision);
    }
}
