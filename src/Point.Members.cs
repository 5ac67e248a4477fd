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
}
