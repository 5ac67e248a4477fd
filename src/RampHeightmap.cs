using System;

/// <summary>
/// A heightmap whose texture is coloured from its elevation through a colour ramp.
/// </summary>
internal sealed class RampHeightmap : HeightmapBase
{
    private readonly INumber ramp;

    internal RampHeightmap([Borrowed] ILayerCanvas source, INumber ramp)
        : base(source)
    {
        Link(source);
        this.ramp = ramp;
    }

    public override ConfigValue ToConfig()
    {
        return HeightmapFactory.Serializer.Get().RampOp.CreateConfig().NewInstance().SetConfigured("heightmap", Source).SetConfigured("ramp", ramp).Resolve(this);
    }

    public override BufferOptions Flags => Source.Options | BufferOptions.Texture;

    protected override Sample SampleCell(int x, int y, int z)
    {
        Sample sample = Source.GetAt(x, y, z);
        // The ramp is read at the height in range units.
        return sample.WithTexture(ramp.ColorAt(Range.ValueAt(sample.Elevation)));
    }

    protected override void DrawTileInto(CubemapRect rect, int scale, HeightmapRegion target, int targetX, int targetY, int width, int height, BufferOptions options, bool flip)
    {
        DrawCells(rect, scale, target, targetX, targetY, width, height, options);
    }

    protected override void PrepareNodes(Edge[] nodes, int count, ChannelIndex channels, BufferOptions options)
    {
        SampleNodes(nodes, count, channels, options);
    }
}
