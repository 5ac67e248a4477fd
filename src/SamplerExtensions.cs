internal static class SamplerExtensions
{
    /// <summary>Same as <see cref="ISampler.DistanceTo"/>: the nearest hit distance from the point, up to limit, over the layers in stamp.</summary>
    public static double ComputeDistance(this ISampler sampler, Vector3 point, double limit = double.MaxValue, long stamp = -1L)
    {
        return sampler.DistanceTo(point, limit, stamp);
    }
}
