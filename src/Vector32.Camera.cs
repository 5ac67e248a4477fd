internal partial struct Vector32
{
    /// <summary>The vector moved by (x, y, z).</summary>
    public Vector32 Offset(float x, float y, float z) => new Vector32(X + x, Y + y, Z + z);
}
