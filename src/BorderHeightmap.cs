using System;

/// <summary>
/// A heightmap laid over a constant sample, which fills every part the heightmap does not fully
/// cover. The falloff is kept for its configuration.
/// </summary>
internal sealed class BorderHeightmap : HeightmapBase
{
    private readonly Sample sample;
    private readonly int falloff;

    internal BorderHeightmap([Borrowed] ILayerCanvas source, Sample sample, int falloff)
        : base(source)
    {
        Link(source);
        this.sample = sample;
        this.falloff = falloff;
    }

    public override ConfigValue ToConfig()
    {
        return HeightmapFactory.Serializer.Get().BorderOp.CreateConfig().NewInstance().SetConfigured("heightmap", Source).SetLong("falloff", falloff).SetChild("sample", Sample.Serializer.ToValue(sample)).Resolve(this);
    }

    public override BufferOptions Flags => Source.Options | sample.Mask;

    protected override Sample SampleCell(int x, int y, int z)
    {
        return sample.Blend(Source.GetAt(x, y, z));
    }

    protected override void DrawTileInto(CubemapRect rect, int scale, HeightmapRegion target, int targetX, int targetY, int width, int height, BufferOptions options, bool flip)
    {
        DrawCells(rect, scale, target, targetX, targetY, width, height, options);
    }

    protected override void PrepareNodes(Edge[] nodes, int count, ChannelIndex channels, BufferOptions options)
    {
        SampleNodes(nodes, count, channels, options);
    }

    protected override MirrorMode GetRegionMode(CubemapRect rect, MirrorMode mode)
    {
        return sample.IsFullCoverage ? MirrorMode.Full : base.GetRegionMode(rect, mode);
    }
}
