abstract partial class CanvasSource : DisposableBase, IDataSession, Disposable, IDisposableResource, System.IDisposable, ISequenced, ISourced, ILayerInfo, IFactory
{
	/// <summary>
	/// Block size passed to each canvas this source opens; it defaults to 128, and configuration
	/// can set it.
	/// </summary>
	int resolution;
	public abstract ConfigValue __nc52c5cb159fd21bc7eede5ba();
    public abstract Raster Format
    {
        get;
    }
    public abstract RasterGridPosition Source8
    {
        get;
    }
    public static IBinder<IDataSession> SchemaRegistry
    {
        get
        {
            return SourceSchemas.Instance.GetInstance();
        }
    }
	public int Resolution
	{
		get
		{
			return resolution;
		}
		set
		{
			resolution = value;
		}
	}
    [Hook]
	public virtual Region Region
	{
		// By default a source covers its whole grid: coverage for Source8 is created and filled.
		get
		{
			TileCoverage coverage = TileCoverage.Create(Source8);
			coverage.Fill();
			return coverage;
		}
	}
    /// <summary>
    /// Each call builds a new canvas that renders into the given binder.
    /// </summary>
    public abstract CanvasBase Open(IResourceBinder binder);
	public virtual BufferOptions Extent
	{
		get
		{
			return 0;
		}
	}
	public virtual VerticalRange Behavior
	{
		get
		{
			return VerticalRange.Empty;
		}
	}
	[Hook]
	public virtual Sample Prepare(CubeCoord coord)
	{
		// The base source reports no sample data for any coordinate.
		return Sample.Empty;
	}
	protected CanvasSource() : base(false)
	{
		resolution = 128;
	}
}
