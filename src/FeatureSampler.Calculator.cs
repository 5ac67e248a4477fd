internal sealed partial class FeatureSampler
{
    Bounds3 ICalculator.Bounds => Heightmap;

    bool ICalculator.HasBounds => HasSnapshot;

    bool ICalculator.TryRaycast(Box ray, out Vector3 position, out Vector3 normal, out Vector3 surfaceNormal) => Intersect(ray, out position, out normal, out surfaceNormal);

    /// <summary>Same as <see cref="SampleStep"/>: the layer mask the sampler's query measures against.</summary>
    internal long Ticks
    {
        get => SampleStep;
        set => SampleStep = value;
    }
}
