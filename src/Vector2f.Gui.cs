/// <summary>Scaling of a 2D vector.</summary>
internal partial struct Vector2f
{
    public Vector2f Scale(float factor) => new Vector2f(X * factor, Y * factor);
}
