using System;

internal partial struct Affine3d
{
    public bool Equals(Affine3d other) => Offset.Equals(other.Offset) && Linear.Equals(other.Linear) && Scale.Equals(other.Scale);
    public override bool Equals(object obj) => obj is Affine3d a && Equals(a);
    public bool IsEqual(Affine3d other) => Equals(other);
    public override int GetHashCode() => HashCode.Combine(Offset, Linear, Scale);

    /// <summary>This transform followed by the other (Compose).</summary>
    public Affine3d Multiply(Affine3d other) => Compose(other);
}
