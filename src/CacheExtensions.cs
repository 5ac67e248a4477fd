/// <summary>
/// Extension that forwards a vector's coordinates and radius to Classify.
/// </summary>
internal static class CacheExtensions {
    public static int QueryOcclusion(this IScalar scalar, Vector3 point, double radius) =>
        scalar.Classify(point.X, point.Y, point.Z, radius);
}
