internal partial struct Point
{
    /// <summary>
    /// The range holding just the code of one character.
    /// </summary>
    public static Point mav(char value) => new Point(value, value + 1);
}
