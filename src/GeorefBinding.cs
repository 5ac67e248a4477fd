internal sealed partial class GeorefBinding : ISourced, ILayerInfo
{
	private readonly Raster raster;

	private readonly RasterGridPosition position;

	[Indexed]
	public Raster Projection => raster;

	[Indexed]
	public RasterGridPosition Transform => position;

	[Factory]
	public static GeorefBinding Wrap(ISourced source)
	{
		if (source == null)
		{
			return null;
		}
		// Pairs the source's raster with its layer grid position; a null source yields null rather
		// than an empty binding.
		return new GeorefBinding(source.Source, source.Layer);
	}

	public GeorefBinding(Raster raster, RasterGridPosition position)
	{
		this.raster = raster;
		this.position = position;
	}
}
