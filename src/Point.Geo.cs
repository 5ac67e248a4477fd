internal partial struct Point
{
    /// <summary>The range from <paramref name="start"/> up to (not including) <paramref name="end"/>.</summary>
    public static Point Span(int start, int end) => new Point(start, end);
}
