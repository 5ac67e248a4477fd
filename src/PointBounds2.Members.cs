using System;

internal partial struct PointBounds2
{
    public bool Equals(PointBounds2 other) => Minimum.Equals(other.Minimum) && Maximum.Equals(other.Maximum) && Center.Equals(other.Center) && Radius.Equals(other.Radius) && Length.Equals(other.Length);
    public override bool Equals(object obj) => obj is PointBounds2 b && Equals(b);
    public override int GetHashCode() => HashCode.Combine(Minimum, Maximum, Center, Radius, Length);
}
