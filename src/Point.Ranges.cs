internal partial struct Point
{
    /// <summary>The empty range, returned where no range is found.</summary>
    public static Point NotFound => Empty;

    /// <summary>The range from start to end.</summary>
    public static Point FromBounds(int start, int end) => new Point(start, end);
}
