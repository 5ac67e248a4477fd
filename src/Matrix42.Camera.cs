internal partial struct Matrix42
{
    /// <summary>The point with weight <paramref name="w"/> through the matrix (1 for a point, 0 for a direction).</summary>
    public Vector3 TransformPoint(Vector3 p, double w) => Transform(p, w);
}
