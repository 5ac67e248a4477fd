partial struct RasterGridPosition
{
    /// <summary>The grid's power-of-two size (the face size of a cube grid), as Extent.</summary>
    public int Size => Extent;
}
