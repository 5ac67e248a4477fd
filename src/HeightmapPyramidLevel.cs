/// <summary>
/// Produces heightmap pyramid tiles from a layer canvas: each tile's area, widened by a margin, is
/// cloned from the canvas at the level's sample step into a pooled render target. The selector
/// turns that target into a height buffer, and an affine transform resamples it into the caller's
/// map. Clip, Rotate and Scale keep the canvas alive with Acquire before Dispose releases this
/// level, then build a replacement. The constructor registers for canvas changes, release
/// unregisters, and each changed region is forwarded as a PyramidNotice with the margin.
/// </summary>
internal sealed class HeightmapPyramidLevel : PixelPyramidBase, ITypedChangeHandler<RegionChange>
{
    [Borrowed]
    private ObjectPool<RenderTarget> targetPool;

    /// <summary>
    /// Number of deepest levels rendered from the canvas; a constructor argument of 0 means all
    /// levels, and ToConfig writes 0 back in that case.
    /// </summary>
    private readonly int sourceLevels;

    private readonly Fit fit;

    private IMathModel blendModel;

    private Raster georeference;

    [Borrowed]
    private ILayerCanvas canvas;

    private readonly double canvasScale;

    private IElementSink elementSink;

    private ISelector selector;

    /// <summary>
    /// Tile pixels read around each tile at every level: selector.Index, at least 1, plus the
    /// rounded-up scaled padding.
    /// </summary>
    private readonly int margin;

    private readonly AffineMatrix transform;

    private readonly VerticalRange verticalRange;

    public static readonly LogChannel PyramidLogger = LogFactory.GetChannel("Tinman.Terrain.Pyramids.PixelPyramid_Heightmap");

    public override ConfigValue ToConfig()
    {
        return PyramidNodeSchema.Instance.Get().WrapSchema.CreateConfig().NewInstance()
            .SetConfigured("source", canvas)
            .SetConfigured("layer", selector)
            .SetLong("tile", tileSize)
            .SetLong("pad", padding)
            .SetLong("levels", (sourceLevels == LevelCount) ? 0 : sourceLevels)
            .SetString("flags", PyramidOptions.Flags.ToText(fit))
            .Resolve(this);
    }

    public override Fit PixelFormat => fit;

    public override Raster Georeference => georeference;

    public override PyramidSourceData Save()
    {
        return this;
    }

    public void NotifyTyped(RegionChange change)
    {
        if (listener != null)
        {
            // The margin FillTile reads around each tile is passed along with the changed region.
            listener.NotifyTyped(new PyramidNotice(this, change.Region, margin));
        }
    }

    public override PyramidSourceData Clip(int newSize)
    {
        if (size == newSize)
        {
            return this;
        }
        // Acquire must come before Dispose, which releases the canvas; the other fields are copied
        // first because ReleaseResources clears them.
        ILayerCanvas sourceCanvas = canvas.Acquire();
        ISelector layer = selector;
        IMathModel blend = blendModel;
        IElementSink sink = elementSink;
        Dispose();
        int levels;
        // Each doubling of size adds one source level: 1024 to 4096 with 5 levels gives 7, and
        // 1024 to 256 gives 3.
        if (newSize > size)
        {
            levels = sourceLevels + MathUtil.Log2(newSize / size);
        }
        else
        {
            levels = sourceLevels - MathUtil.Log2(size / newSize);
        }
        // With no level left, the acquired canvas is released and an empty pyramid of the new size
        // is built instead.
        if (levels < 1)
        {
            sourceCanvas.Dispose();
            return PixelPyramidBase.Create(null).WithExtent(newSize).WithTileSize(tileSize)
                .WithPadding(padding)
                .BuildTile(0L);
        }
        return (sourceCanvas.Repeat(newSize + 1)).Build(tileSize, padding, levels, layer, fit, blend, sink);
    }

    public override PyramidSourceData Rotate(int newPadding)
    {
        if (padding == newPadding)
        {
            return this;
        }
        ILayerCanvas sourceCanvas = canvas.Acquire();
        ISelector layer = selector;
        IMathModel blend = blendModel;
        IElementSink sink = elementSink;
        Dispose();
        return sourceCanvas.Build(tileSize, newPadding, sourceLevels, layer, fit, blend, sink);
    }

    public override PyramidSourceData Scale(int newTileSize)
    {
        if (tileSize == newTileSize)
        {
            return this;
        }
        ILayerCanvas sourceCanvas = canvas.Acquire();
        ISelector layer = selector;
        IMathModel blend = blendModel;
        IElementSink sink = elementSink;
        Dispose();
        return sourceCanvas.Build(newTileSize, padding, sourceLevels, layer, fit, blend, sink);
    }

    protected override void ReleaseResources()
    {
        if (canvas != null)
        {
            // Removed before disposal, matching the Add that ends the constructor.
            canvas.Changes.Remove(this);
            canvas.Dispose();
            canvas = null;
        }
        if (targetPool != null)
        {
            targetPool.Dispose();
            targetPool = null;
        }
        blendModel = null;
        georeference = null;
        elementSink = null;
        selector = null;
        base.ReleaseResources();
    }

    protected override Result FillTile(Orientation face, int level, int x, int y, ColorBuffer map, int destX, int destY)
    {
        // step is canvas samples per tile pixel: LevelCount 5 and level 2 give 4, so tile x 1 with
        // tileSize 64 and margin 3 spans canvas x 244 to 524.
        int step = 1 << (LevelCount - 1 - level);
        CubemapRect region = CubemapRect.FromCorners((x * tileSize - margin) * step, (y * tileSize - margin) * step, ((x + 1) * tileSize + margin) * step, ((y + 1) * tileSize + margin) * step, face);
        RenderTarget target;
        try
        {
            // Unless the selector covers everywhere, a region the canvas reports empty has no tile
            // at all.
            if ((selector.Options & BufferOptions.Everywhere) == 0 && canvas.Mirror(region, MirrorMode.Present) == MirrorMode.Empty)
            {
                return Result.None;
            }
            // Only the deepest sourceLevels levels are rendered: with LevelCount 8 and 3 source
            // levels, levels 0 to 4 give Blank.
            if (level + sourceLevels < LevelCount)
            {
                return Result.Blank;
            }
            target = targetPool.TakeLocked();
            // The target is reset with a fixed sample before cloning, so pixels the clone leaves
            // unwritten hold that value rather than data from its previous use.
            target.Canvas.FillWith(new Sample(-1073741823, 0L, 0L, 1073741823, 0), 0, 0, -1, -1, 1);
            canvas.Clone(region, BufferOptions.Everywhere | BufferOptions.Elevation | BufferOptions.Color | BufferOptions.Normals | BufferOptions.Weights, step, target.Canvas, 0, 0, true);
        }
        catch (ArchiveIoException exception)
        {
            // A cancelled read fails the tile without logging; other archive and Tinman errors are
            // logged when error logging is enabled.
            if (exception.ErrorKind == FileErrorCode.Cancelled)
            {
                return Result.Failed;
            }
            if (Logger.IsErrorEnabled(PyramidLogger))
            {
                Logger.LogError(PyramidLogger, exception);
            }
            return Result.Failed;
        }
        catch (TinmanException ex)
        {
            if (Logger.IsErrorEnabled(PyramidLogger))
            {
                Logger.LogError(PyramidLogger, ex);
            }
            return Result.Failed;
        }
        target.Map = blendModel;
        target.Filter = elementSink;
        target.Palette = region.Offset(0, 0, 1);
        // Coverage is measured again on the cloned samples; an empty result gives Blank once the
        // target is back in the pool.
        if ((selector.Options & BufferOptions.Everywhere) == 0 && target.Canvas.MeasureCoverage(0, 0, -1, -1, 1, false) == MirrorMode.Empty)
        {
            targetPool.ReturnLocked(target);
            return Result.Blank;
        }
        target.Canvas.Scale = canvasScale;
        target.Canvas.CurveMap = verticalRange;
        target.Scale = step;
        ColorBuffer heights = ColorBuffer.Create(target.Width, target.Height);
        selector.Update(target, heights);
        // A height buffer that is uniformly 0 counts as Blank.
        if (heights.IsUniform(0L))
        {
            heights.MarkDirty();
            targetPool.ReturnLocked(target);
            return Result.Blank;
        }
        // Maps the selector's output, margin included, onto the tileSize square at destX, destY
        // with the constructor's transform.
        heights.TransformInto(transform, false, map, destX, destY, tileSize, tileSize, 0, 0, -1, -1);
        heights.MarkDirty();
        targetPool.ReturnLocked(target);
        return Result.Ok;
    }

    protected override bool HasTile(Orientation face, int level, int x, int y)
    {
        // A selector with Everywhere claims every tile; otherwise the canvas must report data in
        // the same widened region FillTile reads.
        if ((selector.Options & BufferOptions.Everywhere) != 0)
        {
            return true;
        }
        int step = 1 << (LevelCount - 1 - level);
        CubemapRect region = CubemapRect.FromCorners((x * tileSize - margin) * step, (y * tileSize - margin) * step, ((x + 1) * tileSize + margin) * step, ((y + 1) * tileSize + margin) * step, face);
        return (canvas.Mirror(region, MirrorMode.Present) & MirrorMode.Present) != 0;
    }

    internal HeightmapPyramidLevel([Borrowed] ILayerCanvas sourceCanvas, int tile, int pad, int levels, ISelector layer, Fit fitFlags, IMathModel blend, IElementSink sink)
        : base(sourceCanvas.Layer.Mode, tile, sourceCanvas.Count - 1, pad)
    {
        sourceLevels = ((levels == 0) ? LevelCount : levels);
        selector = ((layer == null) ? PixelNodeBase.Preview(sourceCanvas, true, BufferOptions.Everywhere | BufferOptions.Elevation | BufferOptions.Color | BufferOptions.Normals | BufferOptions.Weights) : layer);
        fit = fitFlags;
        if (blend != null)
        {
            blendModel = blend.WithIndex(sourceCanvas.Layer.Extent);
        }
        elementSink = sink;
        if ((georeference = sourceCanvas.Source) != null)
        {
            georeference = georeference.ScaleUniform(1.0 / LayerSet.ScaleForCount(sourceCanvas.Count)).WithResolution(sourceCanvas.Count - 1);
        }
        // Stretch that spreads the tile's inner area, without pad on both sides, over the whole
        // tile: tile 64 with pad 2 gives 64/60, scaled padding about 2.13, and shift about 0.87
        // plus the border.
        float ratio = (float)tile / (float)(tile - 2 * pad);
        float scaledPadding = (float)padding * ratio;
        float scaledTile = (float)tile * ratio;
        int border = MathUtil.Max(1, selector.Index);
        float shift = MathUtil.Ceil(scaledPadding) - scaledPadding + (float)border;
        AffineMatrix matrix = AffineMatrix.Translation(shift, shift);
        // The two scalings together scale by ratio, combined with the translations by shift and by
        // 0.5.
        matrix = matrix.Multiply(AffineMatrix.Scaling(scaledTile, scaledTile, 1f));
        matrix = matrix.Multiply(AffineMatrix.Scaling(1f / (float)tile, 1f / (float)tile, 1f));
        transform = matrix.Multiply(AffineMatrix.Translation(0.5f, 0.5f));
        // With the example above and border 1, margin is 1 plus 3, that is 4.
        margin = border + MathUtil.Ceil(scaledPadding);
        // The canvas is opened with every option the selector, the sink and weighted blending
        // need.
        BufferOptions options = selector.Options;
        if (sink != null)
        {
            options |= sink.Options;
        }
        if (blend != null && (sourceCanvas.Options & BufferOptions.Weights) != 0)
        {
            options |= BufferOptions.Weights;
        }
        canvas = sourceCanvas.WithOptions(options);
        // Each pooled target is tile plus both margins plus one samples square, matching the
        // region FillTile clones at the level's step.
        targetPool = new ObjectPool<RenderTarget>("PixelPyramid_Heightmap", RenderTarget.Create(tile + 2 * margin + 1, tile + 2 * margin + 1, options), 12, 0, null);
        canvasScale = canvas.Scale;
        verticalRange = CellInfoFactory.GetVerticalRange(canvas);
        // Registered last, after every field FillTile and NotifyTyped use has been set.
        canvas.Changes.Add(this);
    }
}
