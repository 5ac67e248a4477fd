/// <summary>
/// Serves a pyramid in which every tile of a cube face is one flat colour: PosY gets the first
/// colour, NegY the second and every other face their average, which is computed once in the
/// constructor. No tile data is stored, so Save and SaveWith return the same object. ToConfig
/// writes the settings back in the shape the Constant schema reads.
/// </summary>
internal sealed class ConstantPyramid : PixelPyramidBase
{
    private readonly long first;
    private readonly long second;
    private readonly long twoColors;
    private Raster geoRef;

    public override ConfigValue ToConfig()
    {
        // When both colours match, "second" is written as 0L, the same value the Constant schema
        // uses as its default.
        return PyramidNodeSchema.Instance.GetInstance().ConstantSchema
                          .NewValue()
                          .NewInstance()
                          .SetLong("size", FullSize)
                          .SetLong("tile", TileSize)
                          .SetLong("pad" , TilePad)
                          .SetBool("cube", Shape.MapType == SwitchState.Cube)
                          .SetChild("color", PackedColor.BaseColors.ToValue(first))
                          .SetChild("second", PackedColor.BaseColors.ToValue(first == second ? 0L : second))
                          .SetConfigured("georef", (IFactory) ZoomLevelExtensions.GetFullResolutionView((ISourced) this))
						  .Resolve(this);
    }

    public override Fit PixelFormat
    {
        get
        {
            var f = PackedColor.GetAlpha16(first);
            var s = PackedColor.GetAlpha16(second);
            // The average is checked too, because every face other than PosY and NegY is filled
            // with it.
            var t = PackedColor.GetAlpha16(twoColors);

            // Storage needs alpha only when one of the colours, or their average, has partial alpha;
            // fully transparent or fully opaque colours need none.
            if (f <= 0 || f >= ushort.MaxValue)
                if (s <= 0 || s >= ushort.MaxValue)
                    if (t <= 0 || t >= ushort.MaxValue)
                        return Fit.None;

            return Fit.Alpha;
        }
    }
    
    public override Raster Georeference
    {
        get { return geoRef; }
    }
    
    public override PyramidSourceData Save()
    {
        return this;
    }

    /// <summary>
    /// The cache and id are ignored, because FillTile recomputes every tile on demand.
    /// </summary>
    public override PyramidSourceData SaveWith(PyramidCache cache, int id)
    {
        return this;
    }

    /// <summary>
    /// Clip, Rotate and Scale follow one pattern. An unchanged value returns this. Otherwise a new
    /// pyramid is built from the current fields with the one setting replaced, and this instance is
    /// disposed, so callers must use only the returned object afterwards.
    /// </summary>
    public override PyramidSourceData Clip(int size)
    {
        if (this.size == size)
            return this;

        // geoRef is handed to the new pyramid before Dispose, and ReleaseResources clears only
        // this instance's reference.
        var pyramid = new ConstantPyramid(Shape.MapType, tile, size, pad, first, second, geoRef);

        Dispose();

        return pyramid;
    }

    public override PyramidSourceData Rotate(int pad)
    {
        if (this.pad == pad)
            return this;

        var pyramid = new ConstantPyramid(Shape.MapType, tile, size, pad, first, second, geoRef);

        Dispose();

        return pyramid;
    }

    public override PyramidSourceData Scale(int tile)
    {
        if (this.tile == tile)
            return this;

        var pyramid = new ConstantPyramid(Shape.MapType, tile, size, pad, first, second, geoRef);

        Dispose();

        return pyramid;
    }
    
    protected override void ReleaseResources()
    {
        geoRef = null;

        base.ReleaseResources();
    }

    protected override Result FillTile(Orientation face, int level, int x, int y, ColorBuffer t, int i0, int j0)
    {
        // Fills a tile-by-tile block starting at (i0, j0); level, x and y are not used because
        // every tile of a face has the same colour.
        t.FillValue(face == Orientation.PosY ? first : face == Orientation.NegY ? second : twoColors, i0, j0, tile, tile, 1);

        return Result.Complete;
    }

    protected override bool HasTile(Orientation face, int level, int x, int y)
    {
        return true;
    }

    internal ConstantPyramid(SwitchState mapType, int tile, int full, int pad, long first, long second, Raster geoRef) : base(mapType, tile, full, pad)
    {
        this.first  = first;
        this.second = second;
        this.geoRef = geoRef;
        twoColors   = PackedColor.Average(first, second);
    }
}
