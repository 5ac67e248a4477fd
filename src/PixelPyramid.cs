/*
 * Builds a cube pyramid by resampling a georeferenced source through composed transforms. The
 * constructor binds the source and composes the forward transform, composing a second one as
 * fallback when the first has an unbounded side. It then inverts the primary transform into grid,
 * records sample points of the source's coverage and creates a pool of sampling contexts. FillTile
 * borrows a context, samples from sourceLevel and classifies the tile, using the sample points to
 * decide whether an unfilled tile is Empty or Missing. Changing pad or tile size rebuilds the
 * pyramid through PyramidExtensions.Unproject and disposes this one.
 */
using System;

internal sealed class PixelPyramid : PixelPyramidBase {
    internal readonly bool magnify;
    internal readonly bool minify;
    private Raster crs;
    [Borrowed]
    private ObjectPool<UnprojectContext> contexts;
    /// <summary>
    /// When set, ToConfig, Rotate and Scale pass 0 as the level count instead of a fixed one.
    /// </summary>
    private readonly bool autoLevels;
    internal ITransformPair primaryResolution;
    internal ITransformPair fallbackResolution;
    internal ITransformPair grid;
    [Borrowed]
    internal PyramidSourceData source;
    private CubeDirection[] samplePoints;
    internal readonly int sourceLevel;
    public override ConfigValue ToConfig() {
        return PyramidNodeSchema.Instance.Get().UnprojectSchema.CreateConfig().NewInstance().SetConfigured("source", (IFactory)source).SetLong("tile", (long)tileSize).SetLong("pad", (long)pad).SetBool("minify", minify).SetBool("magnify", magnify).SetLong("levels", (long)(autoLevels ? 0 : levels)).Resolve(this);
    }
    public override Fit PixelFormat {
        get {
            return source.Surface;
        }
    }
    public override Raster Georeference {
        get {
            return crs;
        }
    }
    public override void Flush(DrawFlags flags) {
        source.Flush(flags);
    }
    public override PyramidSourceData Rotate(int value) {
        if (pad == value) {
            return this;
        }
        PyramidSourceData result = source.AsPyramid();
        try {
            result = PyramidExtensions.Unproject(result, tileSize, value, minify, magnify, autoLevels ? 0 : Levels);
        } catch (GeorefException ex) {
            TinmanException.ReportImpossible("PixelPyramid_Unproject.ToTilePad", (TinmanException)ex);
            return null;
        }
        Dispose();
        return result;
    }
    public override PyramidSourceData Scale(int value) {
        if (tileSize == value) {
            return this;
        }
        PyramidSourceData result = source.AsPyramid();
        try {
            // The level count keeps the overall size: Size 1024 with value 256 gives log2(4) + 1 =
            // 3 levels.
            result = PyramidExtensions.Unproject(result, value, pad, minify, magnify, autoLevels ? 0 : MathUtil.Log2((long)(Size / value)) + 1);
        } catch (GeorefException ex) {
            TinmanException.ReportImpossible("PixelPyramid_Unproject.ToTileSize", (TinmanException)ex);
            return null;
        }
        Dispose();
        return result;
    }
    protected override void ReleaseResources() {
        if (source != null) {
            source.Dispose();
            source = null;
        }
        if (contexts != null) {
            contexts.Dispose();
            contexts = null;
        }
        samplePoints = null;
        crs = null;
        primaryResolution = null;
        fallbackResolution = null;
        grid = null;
        base.ReleaseResources();
    }
    protected override Result FillTile(Orientation face, int level, int x, int y, ColorBuffer target, int offsetX, int offsetY) {
        UnprojectContext context = contexts.TakeLocked();
        context.Begin(face, level, x, y, target, offsetX, offsetY);
        Result result;
        try {
            // Non-opaque sources are first sampled without skipping transparent pixels. If that
            // attempt aborts while the context is not aborted, the context is reset and sampled
            // again with transparency skipped and Retried set. An abort with context.Aborted set
            // is rethrown into the outer catch, which returns Aborted.
            context.SkipTransparent = (source.Surface & Fit.Opaque) == 0;
            try {
                context.Sample(sourceLevel, 0, 0);
            } catch (TileAbortException) {
                if (context.Aborted) {
                    throw;
                }
                context.Reset();
                context.SkipTransparent = true;
                context.Retried = true;
                context.Sample(sourceLevel, 0, 0);
            }
            // An empty result, or one still partial after the retry, is Empty only if a source
            // sample point falls in this tile's square on the face, and Missing otherwise. span is
            // the 2^30 face extent shifted by level, e.g. 2^28 at level 2. This early exit returns
            // the context to the pool itself.
            if (context.IsEmpty || context.IsPartial && context.Retried) {
                int span = 1073741824 >> level;
                Rect2d bounds = Rect2d.FromOriginAndSize((double)(x * span), (double)(y * span), (double)span, (double)span);
                for (int i = 0; i < samplePoints.Length; i++) {
                    if (samplePoints[i].Face == face && bounds.Contains(samplePoints[i].Uv)) {
                        contexts.ReturnLocked(context);
                        return Result.Empty;
                    }
                }
                result = Result.Missing;
            } else if (context.IsPartial) {
                result = Result.Empty;
            } else {
                result = Result.Ok;
            }
        } catch (TileAbortException) {
            result = context.Aborted ? Result.Aborted : Result.Missing;
        }
        contexts.ReturnLocked(context);
        return result;
    }
    protected override bool HasTile(Orientation face, int level, int x, int y) {
        return true;
    }
    /// <summary>
    /// Size is tile &lt;&lt; (levelCount - 1), so tile 256 with 3 levels gives 1024, and
    /// sourceLevel is log2(tile), e.g. 8 for 256. On any failure the partly built pyramid is
    /// disposed before the exception is rethrown.
    /// </summary>
    internal PixelPyramid([Borrowed] PyramidSourceData input, int tile, int padding, int levelCount, bool auto, bool magnifyTiles, bool minifyTiles, Raster raster) : base(SwitchState.Cube, tile, tile << levelCount - 1, padding) {
        try {
            source = input;
            magnify = magnifyTiles;
            minify = minifyTiles;
            crs = raster;
            autoLevels = auto;
            sourceLevel = MathUtil.Log2((long)tile);
            ITransformSource transformSource = input.Source.Bind((Raster)null, (ICopyable)null);
            primaryResolution = transformSource.Compose(Layout, input.Layer, false, false);
            ITransformPair resolution;
            if (!primaryResolution.UpperBound.IsInfinite && !primaryResolution.LowerBound.IsInfinite) {
                resolution = primaryResolution;
            } else {
                resolution = transformSource.Compose(Layout, input.Layer, false, true);
            }
            fallbackResolution = resolution;
            grid = primaryResolution.Invert();
            samplePoints = CollectSamplePoints();
            ObjectFactoryDelegate<UnprojectContext> factory = new ObjectFactoryDelegate<UnprojectContext>(CreateContext);
            contexts = new ObjectPool<UnprojectContext>("PixelPyramid_Unproject", ObjectFactory<UnprojectContext>.CreateFromDelegate(factory), 12, 0, null);
        } catch (System.Exception) {
            Dispose();
            throw;
        }
    }
    /// <summary>
    /// With no coverage rectangles, a 5×5 grid at quarter steps of the 2^30 range (0, 2^28, …,
    /// 2^30) is mapped through grid onto cube faces. Otherwise the centre of each rectangle is
    /// mapped. Points that land on no valid face are dropped, so the array can be empty, and
    /// FillTile then never returns Empty for an unfilled tile.
    /// </summary>
    private CubeDirection[] CollectSamplePoints() {
        CubemapRect[] rects;
        IIndexedList<CubeDirection> points = new ArrayList<CubeDirection>(12);
        rects = RasterExtensions.CollectRects((Region)((IRenderTarget)source).Snapshot((TileCoverage)null));
        if (rects.Length == 0) {
            for (int row = 0; row < 5; row++) {
                for (int col = 0; col < 5; col++) {
                    CubeDirection point = CubemapMath.VectorToCubeFace(grid.Apply(col * 1.073741824e+09 / 4d, row * 1.073741824e+09 / 4d, 0d), 1073741824);
                    if (!point.IsInvalid) {
                        points.Add(point);
                    }
                }
            }
        } else {
            foreach (CubemapRect rect in rects) {
                CubeDirection point = CubemapMath.VectorToCubeFace(grid.Apply((rect.Left + rect.Right) / 2d, (rect.Top + rect.Bottom) / 2d, 0d), 1073741824);
                if (!point.IsInvalid) {
                    points.Add(point);
                }
            }
        }
        return ((ISequence<CubeDirection>)points).ToArray();
    }
    private UnprojectContext CreateContext() {
        return new UnprojectContext(this);
    }
}
