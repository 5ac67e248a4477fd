/// <summary>
/// Canvas source backed by pyramid data: grid position and georeference are read once from the
/// pyramid's last level and the block resolution from its top value. Open builds a TileLayer over a
/// newly acquired reference with the configured error, void and grid colors. Region is snapshotted
/// from the pyramid on first use and cached until release, and Prepare reports full data for every
/// coordinate.
/// </summary>
sealed class PyramidSource : CanvasSource
{
    Region region;
    Raster format;
    readonly RasterGridPosition gridPosition;
    long colorGrid;
    long colorError;
    long colorVoid;
    [Borrowed]
    PyramidSourceData source;
    public override ConfigValue __nc52c5cb159fd21bc7eede5ba()
    {
        return SourceSchemas.Instance.GetInstance().PyramidSchema.MakeValue().NewInstance().SetConfigured("source", source).SetChild("colorError", PackedColor.BaseColors.ToValue(colorError)).SetChild("colorVoid", PackedColor.BaseColors.ToValue(colorVoid)).Resolve(this);
    }
    public override Region Region
    {
        get
        {
            if (region == null)
            {
                region = source.Snapshot(null);
            }
            return region;
        }
    }
    public long ColorError
    {
        set
        {
            colorError = value;
        }
    }
    public long ColorVoid
    {
        set
        {
            colorVoid = value;
        }
    }
    public override Raster Format
    {
        get
        {
            return format;
        }
    }
    public override RasterGridPosition Source8
    {
        get
        {
            return gridPosition;
        }
    }
    public PyramidSource([Borrowed] PyramidSourceData source)
    {
        this.source = source;
        // Default colors: colorError and colorVoid match the schema defaults and can be replaced
        // through their setters, while colorGrid has no setter.
        colorError = -4294967296L;
        colorVoid = -4294901761L;
        colorGrid = -281474976645121L;
        Resolution = source.Top;
        int level = source.Height - 1;
        gridPosition = PyramidInfoExtensions.GetTileBounds(source, level);
        format = PyramidInfoExtensions.GetLevelGeoref(source, level);
    }
    public override CanvasBase Open(IResourceBinder binder)
    {
        return new TileLayer((PyramidSourceData)source.TryAcquire(), binder, colorError, colorVoid, colorGrid);
    }
    public override Sample Prepare(CubeCoord coord)
    {
        return Sample.Full;
    }
    protected override void ReleaseResources()
    {
        // Disposes the held source reference and drops the cached format and region.
        if (source != null)
        {
            source.Dispose();
            source = null;
        }
        format = null;
        region = null;
        base.ReleaseResources();
    }
}
