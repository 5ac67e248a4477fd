/// <summary>Grid, tile size and block invalidation of a canvas.</summary>
abstract partial class CanvasBase
{
    /// <summary>Pixels per tile side: the block size, plus the shared sample of a visible source.</summary>
    internal int TileSize => TilePixels;

    internal RasterGridPosition Grid => gridPosition;

    RasterGridPosition ILayerInfo.Layer => gridPosition;

    Raster ISourced.Source => Projection;

    /// <summary>The block size in pixels.</summary>
    int ISequenced.Sequence => blockSize;

    /// <summary>Moves the block's version past the loaded one, so it reads as out of date.</summary>
    protected void Invalidate(int block)
    {
        blockVersions[block]++;
    }

    /// <summary>
    /// Traces a 10-degree latitude/longitude grid into the canvas grid. A projection that cannot
    /// be built throws <see cref="GeorefException"/>.
    /// </summary>
    void UpdateGridLines()
    {
        Raster projection = Projection;
        if (projection == null)
        {
            gridLines = null;
            return;
        }
        Raster graticule = new Raster(CoordinateSystem.WGS84, RasterTransform.CreateFromExtent(-180.0, 90.0, 180.0, -90.0, 36, 18));
        ITransformPair transform = graticule.Bind(projection).Compose(RasterGridPosition.CreateRegion(36, 18), gridPosition);
        gridLines = new GridLineBuilder(transform, Matrix3.Identity).Lines;
    }

    /// <summary>Reports changed blocks on the next <see cref="Refresh"/>.</summary>
    protected void Invalidate()
    {
        ChangeFlags |= AccessFlags.Blocks;
    }
}
