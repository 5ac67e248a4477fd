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

    /// <summary>Reports changed blocks on the next <see cref="Refresh"/>.</summary>
    protected void Invalidate()
    {
        ChangeFlags |= AccessFlags.Blocks;
    }
}
