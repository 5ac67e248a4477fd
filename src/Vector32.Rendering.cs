internal partial struct Vector32
{
    /// <summary>The depth of a projected point (its Z).</summary>
    public float Depth => Z;

    public Vector2f XY => new Vector2f(X, Y);

    /// <summary>Whether each component is close to the other's, as <see cref="MathUtil.NearlyEqual(float, float)"/> tells.</summary>
    public bool ApproxEquals(Vector32 other)
    {
        return MathUtil.NearlyEqual(X, other.X) && MathUtil.NearlyEqual(Y, other.Y) && MathUtil.NearlyEqual(Z, other.Z);
    }
}
