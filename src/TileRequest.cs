/// <summary>
/// Describes reading one pyramid level over a region as an image operation: each worker is a
/// TileSampler over the pyramid, and the description records the pyramid, the level and the region
/// as text.
/// </summary>
internal sealed class TileRequest : ImageOperation
{
    private readonly int level;

    private readonly PyramidSourceData pyramid;

    private readonly CubemapRect region;

    protected override IMutableMeasurement CreateWorker(Axes axes)
    {
        return new TileSampler(axes, pyramid.AsPyramid(), level, region);
    }

    protected override ConfigValue DescribeOperation()
    {
        return ImageOperations.Factory.Get().PyramidRegionOp.CreateConfig().NewInstance().SetConfigured("pyramid", (IFactory)pyramid)
            .SetLong("level", level)
            .SetString("region", CubemapRect.Descriptor.ToText(region))
            .Resolve(this);
    }

    internal TileRequest(PyramidSourceData pyramid, int level, CubemapRect region)
    {
        this.pyramid = pyramid;
        this.level = level;
        this.region = region;
    }
}
