internal partial struct Vector2f
{
    // Component names used by the GL effect parameters.
}
