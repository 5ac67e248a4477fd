using System;

/// <summary>
/// Two heightmaps merged channel by channel: textures by a colour operation, the scalar channels
/// by adding or subtracting, as HeightmapRegion.MergeFrom does for regions.
/// </summary>
internal sealed class CombineHeightmap : HeightmapBase
{
    private ILayerCanvas second;
    private readonly ColorOperation textureOp;
    private readonly ScalarOperation scalarOp;

    internal CombineHeightmap([Borrowed] ILayerCanvas first, [Borrowed] ILayerCanvas second, ColorOperation textureOp, ScalarOperation scalarOp)
        : base(first)
    {
        Link(first);
        this.second = second.Acquire();
        this.textureOp = textureOp;
        this.scalarOp = scalarOp;
    }

    public override ConfigValue ToConfig()
    {
        HeightmapFactory factory = HeightmapFactory.Serializer.Get();
        return factory.CombineOp.CreateConfig().NewInstance().SetConfigured("first", Source).SetConfigured("second", second).SetChild("textureOp", PackedColor.ColorOperations.ToValue(textureOp)).SetChild("scalarOp", factory.ScalarOps.ToValue(scalarOp)).Resolve(this);
    }

    public override BufferOptions Flags => Source.Options | second.Options;

    public override VerticalRange Range => Source.Range.Combine(second.Range);

    protected override Sample SampleCell(int x, int y, int z)
    {
        BufferOptions options = Flags;
        HeightmapRegion result = HeightmapRegion.Create(1, 1, options);
        HeightmapRegion other = HeightmapRegion.Create(1, 1, options);
        result.Assign(0, Source.GetAt(x, y, z), options);
        other.Assign(0, second.GetAt(x, y, z), options);
        result.MergeFrom(other, options, Range, textureOp, scalarOp);
        return result.GetCellAt(0, 0);
    }

    protected override void DrawTileInto(CubemapRect rect, int scale, HeightmapRegion target, int targetX, int targetY, int width, int height, BufferOptions options, bool flip)
    {
        HeightmapRegion result = Source.Clone(rect, options, scale, null, 0, 0, flip);
        result.MergeFrom(second.Clone(rect, options, scale, null, 0, 0, flip), options, Range, textureOp, scalarOp);
        target.CopyFrom(result, 0, 0, targetX, targetY, width, height, options);
    }

    protected override void PrepareNodes(Edge[] nodes, int count, ChannelIndex channels, BufferOptions options)
    {
        SampleNodes(nodes, count, channels, options);
    }

    protected override MirrorMode GetRegionMode(CubemapRect rect, MirrorMode mode)
    {
        MirrorMode first = Source.Mirror(rect, mode);
        MirrorMode other = second.Mirror(rect, mode);
        return first == other ? first : MirrorMode.Mixed;
    }

    protected override void ReleaseResources()
    {
        if (second != null)
        {
            second.Dispose();
            second = null;
        }
        base.ReleaseResources();
    }
}
