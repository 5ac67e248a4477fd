/// <summary>
/// Adds Vector3 overloads to IPointEvaluator by splitting the vector into its components: Evaluate
/// and Project give grid values, and Unproject maps a grid point back to a vector.
/// </summary>
static class GridExtensions
{
    public static Point2 ToGridPoint(this IPointEvaluator evaluator, Vector3 point) =>
        evaluator.Evaluate(point.X, point.Y, point.Z);
    public static Point2 ToGridCoordinate(this IPointEvaluator evaluator, Vector3 point) =>
        evaluator.Project(point.X, point.Y, point.Z);
    public static Vector3 FromGridPoint(this IPointEvaluator evaluator, Point2 point) =>
        evaluator.Unproject(point.X, point.Y);
}
