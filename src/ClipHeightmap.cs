using System;

/// <summary>
/// The first heightmap with its coverage multiplied by the coverage of the second, or by the
/// second's uncovered part when inverse is set.
/// </summary>
internal sealed class ClipHeightmap : HeightmapBase
{
    private ILayerCanvas mask;
    private readonly bool inverse;

    internal ClipHeightmap([Borrowed] ILayerCanvas first, [Borrowed] ILayerCanvas second, bool inverse)
        : base(first)
    {
        Link(first);
        mask = second.Acquire();
        this.inverse = inverse;
    }

    public override ConfigValue ToConfig()
    {
        return HeightmapFactory.Serializer.Get().ClipOp.CreateConfig().NewInstance().SetConfigured("first", Source).SetConfigured("second", mask).SetBool("inverse", inverse).Resolve(this);
    }

    public override BufferOptions Flags => Source.Options | BufferOptions.Coverage;

    protected override Sample SampleCell(int x, int y, int z)
    {
        int coverage = mask.GetAt(x, y, z).Coverage;
        // Channels are stored premultiplied by coverage, so the whole sample is scaled.
        return Source.GetAt(x, y, z).Scale(inverse ? 1073741823 - coverage : coverage);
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
        MirrorMode kept = mask.Mirror(rect, mode);
        if (inverse)
            kept = kept == MirrorMode.Full ? MirrorMode.Empty : kept == MirrorMode.Empty ? MirrorMode.Full : kept;
        if (kept == MirrorMode.Empty)
            return MirrorMode.Empty;
        MirrorMode own = Source.Mirror(rect, mode);
        return kept == MirrorMode.Full ? own : own == MirrorMode.Empty ? MirrorMode.Empty : MirrorMode.Mixed;
    }

    protected override void ReleaseResources()
    {
        if (mask != null)
        {
            mask.Dispose();
            mask = null;
        }
        base.ReleaseResources();
    }
}
