internal partial struct Point
{
    /// <summary>
    /// The range holding just the code of one character.
    /// </summary>
    public static Point OfChar(char value) => new Point(value, value + 1);

    /// <summary>The position of the last int in the range.</summary>
    public int Last => End - 1;

    /// <summary>The range from first to last, both included.</summary>
    public static Point Spanning(int first, int last) => new Point(first, last + 1);

    /// <summary>True when both ranges are the same.</summary>
    public bool Matches(Point other) => Equals(other);

    /// <summary>True when the level lies in the inclusive range X..Y.</summary>
    public bool Matches(int value) => value >= Start && value <= End;

    public bool IsSameAs(Point other) => Equals(other);

    /// <summary>
    /// This range of levels taken relative to the inner range's first level and kept within the
    /// inner range: the level shift of a wrapper over a wrapper.
    /// </summary>
    public Point Combine(Point inner) => new Point(inner.Start + Start, inner.Start + System.Math.Min(End, inner.End - inner.Start));

    /// <summary>The range of every non-negative int.</summary>
    public static Point Maximum => Full;

    /// <summary>True when both the width and the height of <paramref name="size"/> lie in the range.</summary>
    public bool Contains(Size2 size) => Contains(size.X) && Contains(size.Y);

    /// <summary>The empty range a dirty range is reset to.</summary>
    public static Point Cleared => Empty;

}

internal partial struct Point
{
    /// <summary>As a range of pyramid levels: the first, Start.</summary>
    public int From => Start;

    /// <summary>As a range of pyramid levels: the end, End.</summary>
    public int To => End;
}
