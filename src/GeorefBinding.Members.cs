/// <summary>
/// The binding's raster and grid under the names of <see cref="ISourced"/> and <see cref="ILayerInfo"/>.
/// </summary>
internal sealed partial class GeorefBinding
{
    public Raster Source => raster;

    public RasterGridPosition Layer => position;
}
