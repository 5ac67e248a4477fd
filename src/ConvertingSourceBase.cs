using System;

/// <summary>
/// Base of texture pyramids made from pixels: a subclass reads the pixels of a tile, and the tile
/// is encoded into the caller's texture, all mip levels included.
/// </summary>
internal abstract class ConvertingSourceBase : TiledSourceBase<SampleLevel>, IPixelAdapter
{
    protected readonly PixelFormat format;
    protected readonly int maxLevels;

    protected ConvertingSourceBase(IRenderTarget template, PixelFormat format, int maxLevels) : base(template)
    {
        this.format = format;
        this.maxLevels = maxLevels;
    }

    public PixelFormat Format => format;

    public int MipLevels => maxLevels;

    public abstract PyramidSourceData Decode();

    public sealed override void Flush(DrawFlags flags)
    {
        Visit(flags);
    }

    /// <summary>Writes what is pending; the flags name the kinds of state to flush.</summary>
    public virtual void Visit(DrawFlags flags)
    {
    }

    /// <summary>The geo-reference follows the pixels; another one needs update permission.</summary>
    public override void Attach(Raster georef)
    {
        if (EqualityHelper<INamedItem>.AreEqual(Raster.TransformFor(georef, Layout), Georeference))
        {
            return;
        }
        MapEntityExtensions.EnsureCanUpdate(this, "ConvertingSource.UpdateGeoref");
    }

    /// <summary>True when the tile (face, level, x, y) holds pixels.</summary>
    protected abstract bool Render(Orientation face, int level, int x, int y);

    /// <summary>Reads the pixels of the tile, padding included, into the buffer at the offset.</summary>
    protected abstract Result ReadPixels(Orientation face, int level, int x, int y, ColorBuffer buffer, int offsetX, int offsetY);

    protected sealed override bool HasTile(Orientation face, int level, int x, int y)
    {
        return Render(face, level, x, y);
    }

    protected override Result FillTile(Orientation face, int level, int x, int y, SampleLevel buffer, int offsetX, int offsetY)
    {
        int size = tileSize + 2 * padding;
        ColorBuffer pixels = ColorBuffer.Create(offsetX + size, offsetY + size);
        Result result = ReadPixels(face, level, x, y, pixels, offsetX, offsetY);
        // Failures and missing tiles leave the texture as it is.
        if (result < Result.Ok || result == Result.Aborted || result == Result.Missing || result == Result.None)
        {
            return result;
        }
        buffer.CopyRegion(pixels, PlanTier.Default);
        return result;
    }
}
