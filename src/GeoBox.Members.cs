using System;

internal readonly partial struct GeoBox
{
    /// <summary>Whether the box holds no point yet (the NaN box).</summary>
    public bool IsEmpty => SouthWest.IsInvalid || NorthEast.IsInvalid;

    public bool Equals(GeoBox other) =>
        IsEmpty ? other.IsEmpty : !other.IsEmpty && SouthWest.Equals(other.SouthWest) && NorthEast.Equals(other.NorthEast);
}
