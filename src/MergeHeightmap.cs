using System;

/// <summary>
/// The first heightmap laid over the second: where the first is not fully covered, the second
/// shows through.
/// </summary>
internal sealed class MergeHeightmap : HeightmapBase
{
    private ILayerCanvas below;

    internal MergeHeightmap([Borrowed] ILayerCanvas first, [Borrowed] ILayerCanvas second)
        : base(first)
    {
        Link(first);
        below = second.Acquire();
    }

    public override ConfigValue ToConfig()
    {
        return HeightmapFactory.Serializer.Get().MergeOp.CreateConfig().NewInstance().SetConfigured("first", Source).SetConfigured("second", below).Resolve(this);
    }

    public override BufferOptions Flags => Source.Options | below.Options;

    protected override Sample SampleCell(int x, int y, int z)
    {
        return below.GetAt(x, y, z).Blend(Source.GetAt(x, y, z));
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
        MirrorMode top = Source.Mirror(rect, mode);
        if (top == MirrorMode.Full)
            return top;
        MirrorMode bottom = below.Mirror(rect, mode);
        if (bottom == MirrorMode.Full)
            return bottom;
        return top == MirrorMode.Empty && bottom == MirrorMode.Empty ? MirrorMode.Empty : MirrorMode.Mixed;
    }

    protected override void ReleaseResources()
    {
        if (below != null)
        {
            below.Dispose();
            below = null;
        }
        base.ReleaseResources();
    }
}
