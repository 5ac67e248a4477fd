internal partial struct Vector2f
{
    /// <summary>The vector moved by (dx, dy).</summary>
    public Vector2f Offset(float dx, float dy) => new Vector2f(X + dx, Y + dy);
}
