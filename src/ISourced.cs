/// <summary>
/// Layer info that exposes a Raster as Source.
/// </summary>
internal interface ISourced : ILayerInfo
{
	Raster Source { get; }
}
