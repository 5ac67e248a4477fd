internal partial struct Size2
{
    /// <summary>Both components moved by the given amounts, the vertical one first (callers pass top before left).</summary>
    public Size2 AddYX(int y, int x) => new Size2(X + x, Y + y);
}
