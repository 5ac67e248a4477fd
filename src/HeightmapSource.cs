/// <summary>
/// Canvas source backed by a layer canvas: format, grid position, buffer options and vertical range
/// all come from that layer, and the configuration value records block size, source, layer and
/// smoothing. Open uses the configured selector or, when none is set, a preview selector built from
/// the source, and hands a newly acquired source reference to a HeightmapLayer. Prepare samples the
/// layer at the cube point for a face coordinate, and ReleaseResources disposes the source
/// reference.
/// </summary>
sealed class HeightmapSource : CanvasSource
{
	[Borrowed]
	ILayerCanvas source;
	ISelector layer;
	bool smooth;
	public override ConfigValue __nc52c5cb159fd21bc7eede5ba()
	{
		return SourceSchemas.Instance.GetInstance().HeightmapSchema.MakeValue().NewInstance().SetLong("block", Resolution).SetConfigured("source", source).SetConfigured("layer", layer).SetBool("smooth", smooth).Resolve(this);
	}
    public override Raster Format
    {
        get
        {
            return source.Source;
        }
    }
    public ISelector Layer4
    {
        set
        {
            layer = value;
        }
    }
    public override RasterGridPosition Source8
    {
        get
        {
            return source.Layer;
        }
    }
	public override BufferOptions Extent
	{
		get
		{
			return source.Options;
		}
	}
	public override VerticalRange Behavior
	{
		get
		{
			return CellInfoFactory.GetVerticalRange(source);
		}
	}
	public bool Smooth
	{
		set
		{
			smooth = value;
		}
	}
	public HeightmapSource([Borrowed] ILayerCanvas source)
	{
		this.source = source;
	}
	public override CanvasBase Open(IResourceBinder binder)
	{
		ISelector selector;
		if ((selector = layer) == null)
		{
			selector = PixelNodeBase.Preview(source, true, (BufferOptions)0x4000000F);
		}
		return new HeightmapLayer(Resolution, (ILayerCanvas)source.TryAcquire(), smooth, selector, binder);
	}
	public override Sample Prepare(CubeCoord coord)
	{
		return CellInfoFactory.SampleAt(source, CubemapMath.FaceToCube(coord, source.Count - 1));
	}
	protected override void ReleaseResources()
	{
		if (source != null)
		{
			source.Dispose();
			source = null;
		}
		layer = null;
		base.ReleaseResources();
	}
}
