internal partial struct Vector32
{
    public Vector32 Subtract(float x, float y, float z) => new Vector32(X - x, Y - y, Z - z);

    public float Dot(float x, float y, float z) => X * x + Y * y + Z * z;

    /// <summary>Same as <see cref="Normalized"/>: the unit vector of this direction.</summary>
    public Vector32 Normalize() => Normalized();
}
