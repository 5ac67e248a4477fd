/// <summary>Moves of a georeference.</summary>
internal static class RasterOffsetExtensions
{
    /// <summary>The raster with its pixel origin moved by x, y pixels (see <see cref="Raster.Translate"/>).</summary>
    public static Raster Offset(this Raster raster, double x, double y)
    {
        return raster.Translate(x, y);
    }
}
