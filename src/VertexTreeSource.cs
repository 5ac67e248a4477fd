/// <summary>
/// Supplies single points to a spatial tree.
/// </summary>
internal sealed class VertexTreeSource : IValueComparer<int, Rect2d>
{
    private readonly Point2[] points;

    public VertexTreeSource(Point2[] points)
    {
        this.points = points;
    }

    /// <summary>
    /// A point is stored as a zero-size box.
    /// </summary>
    public Rect2d Convert(int index)
    {
        Point2 point = points[index];
        return Rect2d.FromCorners(point, point);
    }

    /// <summary>
    /// Only -1 or 1 is returned, so a point never straddles. InsertIntoChildren stops at the first
    /// child region that contains it, so the lowest index wins when several do.
    /// </summary>
    public int Compare(int index, Rect2d bounds)
    {
        if (!bounds.Contains(points[index]))
            return -1;
        return 1;
    }

    /// <summary>
    /// Equal indices or equal coordinates count as the same point, so coincident points are stored
    /// once.
    /// </summary>
    public bool IsLess(int first, int second)
    {
        return first == second || points[first].IsEqual(points[second]);
    }

    public bool IsGreater(int first, int second)
    {
        return false;
    }

    /// <summary>
    /// Points keep no cached state, so every index is accepted.
    /// </summary>
    public bool IsValid(int index)
    {
        return true;
    }
}
