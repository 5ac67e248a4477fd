/// <summary>
/// Pool that hands out and takes back heightmap regions.
/// </summary>
internal sealed class RegionPoolOwner : BufferPool
{
    /// <summary>
    /// Resets a region before it is handed out again.
    /// </summary>
    /// <param name="instance">The instance.</param>
    protected override void Reclaim(IBoundedLayout instance)
    {
        // Every reused region goes through this reset, so no layer data, color map, channel order,
        // scale or curve map carries over from its last user.
        HeightmapRegion region = (HeightmapRegion)instance;
        // Resets all layers at the region's current size before the per-layer color maps below are
        // restored to their defaults.
        region.ResetLayers(false, region.Width, region.Height, BufferOptions.All, 0, 0, 1);
        if (region.HeightLayer != null)
        {
            region.HeightLayer.ColorMap = IntRaster.ValueRange;
        }

        if (region.Tints != null)
        {
            region.Tints.ColorMap = SignedIntRaster.ClampSigned;
        }

        if (region.Slopes != null)
        {
            region.Slopes.ColorMap = SignedIntRaster.ClampSigned;
        }

        if (region.Masks != null)
        {
            region.Masks.ColorMap = ColorBuffer.DefaultRange;
        }

        if (region.Packed != null)
        {
            region.Packed.ColorMap = LongColorRaster.ValueRange;
            // Restores the identity channel order, in case the last user remapped the packed
            // channels.
            region.Packed.ChannelMap = new IntVector4(0, 1, 2, 3);
        }

        // Scale and curve map are reset last, so a reused region starts with a scale of 1 and the
        // full vertical range.
        region.Scale = 1d;
        region.CurveMap = VerticalRange.Full;
    }

    /// <summary>
    /// Creates a new region.
    /// </summary>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <param name="options">The buffer options.</param>
    /// <returns>The new region.</returns>
    protected override IBoundedLayout Allocate(int width, int height, int options)
    {
        // The region is built with no buffers first; the pool's option bits then decide which
        // layers get allocated.
        HeightmapRegion region = new HeightmapRegion(width, height, 0, width, BufferOptions.None, null, null, null, null, null);
        region.SetOptions((BufferOptions)options);
        return region;
    }

    /// <summary>
    /// Releases the buffers of the specified region.
    /// </summary>
    /// <param name="instance">The instance.</param>
    protected override void Release(IBoundedLayout instance)
    {
        HeightmapRegion region = (HeightmapRegion)instance;
        if (region.HeightLayer != null)
        {
            // Only marks each existing layer dirty; the region and its buffers stay allocated.
            region.HeightLayer.MarkDirty();
        }

        if (region.Slopes != null)
        {
            region.Slopes.MarkDirty();
        }

        if (region.Tints != null)
        {
            region.Tints.MarkDirty();
        }

        if (region.Masks != null)
        {
            region.Masks.MarkDirty();
        }

        if (region.Packed != null)
        {
            region.Packed.MarkDirty();
        }
    }

    /// <summary>
    /// Returns the layers of the specified region as pool key.
    /// </summary>
    /// <param name="instance">The instance.</param>
    /// <returns>The layers.</returns>
    protected override int GetKind(IBoundedLayout instance)
    {
        // The layer bits are the pool key, so a region is only handed back to callers asking for
        // the same set of layers.
        return (int)((HeightmapRegion)instance).Layers;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RegionPoolOwner" /> class.
    /// </summary>
    [Constructor]
    public RegionPoolOwner()
        : base(134217728)
    {
    }
}
