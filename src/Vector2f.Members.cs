internal partial struct Vector2f
{
    // Component names used by the GL effect parameters.
    public float mif => X;
    public float mig => Y;
}
