internal partial struct Point
{
    /// <summary>The range of count ints from start.</summary>
    public static Point Range(int start, int count) => new Point(start, start + count);
}
