/// <summary>
/// Measures the distance from a query point to an indexed point.
/// </summary>
[Tag]
[Flag]
[Inline]
internal struct PointDistanceMetric : IValueEvaluator<int, Point2>
{
    private readonly Point2[] points;

    public PointDistanceMetric(Point2[] points)
    {
        this.points = points;
    }

    /// <summary>
    /// Plain Euclidean distance to points[index]. The limit argument is not used.
    /// </summary>
    [HotPath]
    public double Evaluate(Point2 point, double limit, int index)
    {
        return point.Subtract(points[index]).Length;
    }

    [HotPath]
    public double Distance(Point2 point, double limit, int index, out Edge closest, out Vector3 weights)
    {
        closest = new Edge(index, 0, 0);
        weights = new Vector3(1d, 0d, 0d);
        return Evaluate(point, limit, index);
    }
}
