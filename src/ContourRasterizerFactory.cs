/// <summary>
/// Builds ColorRampRenderer leaves for heightmap regions, configured either by a Sample or by a
/// ChannelIndex, each with one fixed scale.
/// </summary>
internal sealed class ContourRasterizerFactory :  RasterSourceBase<HeightmapRegion>
{
    /* member declarations */
    private readonly double scale;
    private readonly Sample sample;
    private readonly ChannelIndex channel;

    protected override IRouteQueue<HeightmapRegion> CreateLeaf(IVectorShape shape)
    {
        // A non-null channel wins; the Sample constructor sets channel to null, so only that
        // constructor reaches the Sample branch.
        if (channel == null) {
            return new ColorRampRenderer(this, shape, sample, scale);
        }
        
        return new ColorRampRenderer(this, shape, channel, scale);
    }

    /* constructors */
    internal ContourRasterizerFactory(Sample sample, double scale)
    {
        this.sample = sample;
        this.scale = scale;
        channel = null;
    }

    internal ContourRasterizerFactory(ChannelIndex channel, double scale)
    {
        this.channel = channel;
        this.scale = scale;
        // Sample.Empty fills the field that this constructor does not use.
        sample = Sample.Empty;
    }

}
