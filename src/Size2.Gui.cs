/// <summary>Growing a size as the GUI's visuals measure themselves.</summary>
internal partial struct Size2
{
    /// <summary>The size plus x and y; e.g. (10, 8) grown by (2, 3) is (12, 11).</summary>
    public Size2 Grow(int x, int y) => new Size2(X + x, Y + y);

    /// <summary>The size widened to at least x by y.</summary>
    public Size2 Expand(int x, int y) => Max(x, y);
}
