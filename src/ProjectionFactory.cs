/// <summary>
/// Makes the datum transforms (<see cref="ICopyable"/>) and holds their config binder.
/// </summary>
internal static class ProjectionFactory
{
    public static IBinder<ICopyable> Registry => TransformConfigurator.Instance.GetInstance();

    public static IBinder<ICopyable> Descriptor => Registry;

    public static IBinder<ICopyable> TransformType => Registry;

    /// <summary>
    /// The seven-parameter shift from <paramref name="source"/> to <paramref name="target"/>:
    /// translation in metres, rotation in arc-seconds and scale in parts per million.
    /// </summary>
    public static ICopyable CreateHelmert(Datum source, Datum target, Vector3 translation, Vector3 rotation, double scale)
    {
        return new HelmertTransform(source, target, translation, rotation, scale);
    }

    /// <summary>The planar similarity: offset, scale and rotation angle (radians).</summary>
    public static ICopyable CreateSimilarity(double offsetX, double offsetY, double scale, double angle)
    {
        return new SimilarityTransform(offsetX, offsetY, scale, angle);
    }
}
