/// <summary>
/// Supplies line segments, given as index pairs into a point array, to a spatial tree.
/// </summary>
internal sealed class EdgeTreeSource : IValueComparer<int, Rect2d>
{
    /// <summary>
    /// Endpoints of the segment most recently passed to IsValid. Compare reads them and ignores its
    /// own index argument, so a segment must be loaded through IsValid before it is classified
    /// against any bounds.
    /// </summary>
    private Point2 segmentStart;
    private Point2 segmentEnd;
    private readonly Size2[] edges;
    private readonly Point2[] points;

    public EdgeTreeSource(Point2[] points, Size2[] edges)
    {
        this.points = points;
        this.edges = edges;
        segmentStart = Point2.Zero;
        segmentEnd = Point2.Zero;
    }

    /// <summary>
    /// The box spans the two endpoints, whichever way round they are stored.
    /// </summary>
    public Rect2d Convert(int index)
    {
        Size2 edge = edges[index];
        return Rect2d.FromCorners(points[edge.A], points[edge.B]);
    }

    public int Compare(int index, Rect2d bounds)
    {
        return bounds.ClassifySegment(segmentStart, segmentEnd);
    }

    /// <summary>
    /// Returns true when the two segments count as the same: same index, same index pair in either
    /// direction, or equal endpoint coordinates in either direction. ContainsDuplicate then skips
    /// the insertion.
    /// </summary>
    public bool IsLess(int first, int second)
    {
        if (first == second)
            return true;

        Size2 firstEdge = edges[first];
        Size2 secondEdge = edges[second];
        if (firstEdge.A == secondEdge.A && firstEdge.B == secondEdge.B)
            return true;
        if (firstEdge.A == secondEdge.B && firstEdge.B == secondEdge.A)
            return true;

        Point2 firstStart = points[firstEdge.A];
        Point2 firstEnd = points[firstEdge.B];
        Point2 secondStart = points[secondEdge.A];
        Point2 secondEnd = points[secondEdge.B];
        if (firstStart.IsEqual(secondStart) && firstEnd.IsEqual(secondEnd))
            return true;
        if (firstStart.IsEqual(secondEnd) && firstEnd.IsEqual(secondStart))
            return true;

        return false;
    }

    /// <summary>
    /// Never reports an ordering, so ContainsDuplicate never sets an item flag for segments.
    /// </summary>
    public bool IsGreater(int first, int second)
    {
        return false;
    }

    /// <summary>
    /// Caches the endpoints for later Compare calls and accepts every segment.
    /// </summary>
    public bool IsValid(int index)
    {
        Size2 edge = edges[index];
        segmentStart = points[edge.A];
        segmentEnd = points[edge.B];
        return true;
    }
}
