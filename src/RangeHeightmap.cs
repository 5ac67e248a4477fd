using System;

/// <summary>
/// A heightmap given another vertical range, in unit when one is given. With reinterpret the
/// stored values are kept and only read against the new range; otherwise elevations and
/// displacements are rescaled so the heights they stand for stay the same.
/// </summary>
internal sealed class RangeHeightmap : HeightmapBase
{
    private readonly VerticalRange range;
    private readonly UnitOfMeasure unit;
    private readonly bool reinterpret;
    private readonly double factor;

    internal RangeHeightmap([Borrowed] ILayerCanvas source, VerticalRange range, UnitOfMeasure unit, bool reinterpret)
        : base(source)
    {
        Link(source);
        this.range = range;
        this.unit = unit;
        this.reinterpret = reinterpret;
        VerticalRange target = range.ScaleByUnits(unit);
        VerticalRange before = source.Range;
        factor = reinterpret || target.Quantum == 0.0 ? 1.0 : before.Quantum / target.Quantum;
    }

    public override ConfigValue ToConfig()
    {
        ConfigValue config = HeightmapFactory.Serializer.Get().RangeOp.CreateConfig().NewInstance().SetConfigured("heightmap", Source).SetChild("range", VerticalRange.Descriptor.ToValue(range)).SetBool("reinterpret", reinterpret);
        if (unit != null)
            config.SetChild("unit", UnitOfMeasure.Descriptor.ToValue(unit));
        return config.Resolve(this);
    }

    public override VerticalRange Range => range.ScaleByUnits(unit);

    protected override Sample SampleCell(int x, int y, int z)
    {
        Sample sample = Source.GetAt(x, y, z);
        if (factor == 1.0)
            return sample;
        return new Sample(Rescale(sample.Elevation), sample.Texture, sample.Material, sample.Coverage, Rescale(sample.Displacement));
    }

    private int Rescale(int value)
    {
        return (int)MathUtil.Clamp(value * factor, -1073741823.0, 1073741823.0);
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
