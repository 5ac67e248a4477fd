/// <summary>
/// Short wrappers over ITransformPair: Compose chains two projections into a ProjectionPair, and
/// the other two unpack a vector into Apply or ApplyFour.
/// </summary>
static class ProjectionExtensions
{
    public static ITransformPair Compose(this ITransformPair first, ITransformPair second) => new ProjectionPair(first, second);
    public static Vector3 ProjectPoint(this ITransformPair projection, Vector3 point) => projection.Apply(point.X, point.Y, point.Z);
    public static DoubleVector4 ProjectPointWithValue(this ITransformPair projection, DoubleVector4 point) => projection.ApplyFour(point.X, point.Y, point.Z, point.W);
}
