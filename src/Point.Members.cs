internal partial struct Point
{
    /// <summary>
    /// The range holding just the code of one character.
    /// </summary>
    public static Point mav(char value) => new Point(value, value + 1);

    /// <summary>Same as <see cref="IsEmpty"/>.</summary>
    public bool ajjg => IsEmpty;

    /// <summary>Same as <see cref="Start"/>.</summary>
    public int mat => Start;

    /// <summary>Same as <see cref="End"/>.</summary>
    public int ajjf => End;

    /// <summary>The location of something not read from a source: the empty range.</summary>
    public static readonly Point Unknown = Empty;

    /// <summary>The position of the last int in the range.</summary>
    public int Last => End - 1;

    /// <summary>The range from first to last, both included.</summary>
    public static Point Spanning(int first, int last) => new Point(first, last + 1);
}
