partial struct CubemapRect
{
    /// <summary>The rectangle on the face (AsRectangle).</summary>
    public Rect Bounds => AsRectangle;
}
