using System;

/// <summary>
/// A heightmap layer over another canvas, Source: by default it has the shape, channels,
/// georeference and range of its source and passes the source's region changes on as its own.
/// </summary>
internal abstract class HeightmapBase : BaseLayer
{
    protected ILayerCanvas Source;
    private TypedCallback<RegionChange> onChange;

    /// <summary>The source is borrowed: a subclass takes its own hold with Link, or is handed one.</summary>
    protected HeightmapBase(ILayerCanvas source)
    {
        Source = source;
        Initialize(source.State, source.Count, source.Depth, source.Width);
        onChange = RequestTiles;
        source.Changes.AddTypedHandler(onChange);
    }

    /// <summary>Takes this layer's own hold on its source.</summary>
    protected void Link(ILayerCanvas source)
    {
        source.Acquire();
    }

    /// <summary>The channels the source gives.</summary>
    protected BufferOptions InnerFlags => Source.Options;

    public override BufferOptions Flags => Source.Options;

    public override Raster Georeference => Source.Source;

    public override RasterGridPosition Layer => Size == Source.Count ? Source.Layer : base.Layer;

    public override VerticalRange Range => Source.Range;

    public override bool IsOpen => Source.IsDirty;

    protected override Sample SampleCell(int x, int y, int z) => Source.GetAt(x, y, z);

    protected override void DrawTileInto(CubemapRect rect, int scale, HeightmapRegion target, int targetX, int targetY, int width, int height, BufferOptions options, bool flip)
    {
        Source.Clone(rect, options, scale, target, targetX, targetY, flip);
    }

    protected override void PrepareNodes(Edge[] nodes, int count, ChannelIndex channels, BufferOptions options)
    {
        Source.SetFromArray(nodes, count, channels, options);
    }

    protected override MirrorMode GetRegionMode(CubemapRect rect, MirrorMode mode) => Source.Mirror(rect, mode);

    protected override void ReleaseResources()
    {
        if (Source != null)
        {
            Source.Changes.RemoveTypedHandler(onChange);
            Source.Dispose();
            Source = null;
        }
        base.ReleaseResources();
    }
}
