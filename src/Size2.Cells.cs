internal partial struct Size2
{
    /// <summary>Both components moved by the given amounts, the vertical one first (callers pass top before left).</summary>
    public Size2 miz(int y, int x) => new Size2(X + x, Y + y);

    /// <summary>Both components shifted right: the index of the 2^shift cell that holds the point.</summary>
    public Size2 mja(int shift) => new Size2(X >> shift, Y >> shift);

    /// <summary>Both components shifted left: the origin of the cell at that index, in units of 2^-shift cells.</summary>
    public Size2 miz(int shift) => new Size2(X << shift, Y << shift);
}
