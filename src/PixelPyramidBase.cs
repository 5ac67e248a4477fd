/*
 * Base for pixel pyramids over a 2^30-unit extent. It supplies a builder factory and conversions
 * (Save, SaveWith, Apply, Clip, Rotate, Scale) that wrap this pyramid in a new view, and returns
 * the pyramid itself when nothing would change. GetDistortion works out, on its first call, the
 * root level and a distortion calculator from the georeference, then reports the scale range over
 * a tile's corners and center. Draw and Attach only check that the pyramid may be updated.
 * Subclasses supply the actual pixels.
 */
using System;
internal abstract class PixelPyramidBase : TiledSourceBase<ColorBuffer>, PyramidSourceData, IRenderSurface<ColorBuffer>, IRenderTarget, IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory, IAcquirable<PyramidSourceData> {
    private ProjectionDistortionCalculator distortion;
    /// <summary>
    /// int.MinValue marks the root level and distortion as not yet computed. GetDistortion fills
    /// both in on first use.
    /// </summary>
    private int rootLevel;
    public static IBinder<PyramidSourceData> SharedCache {
        get {
            return PyramidNodeSchema.Instance.GetInstance();
        }
    }
    public static PyramidDatasetLoader DatasetCache {
        get {
            return datasetCache.GetInstance();
        }
    }
    [Hook]
    public override bool IsSparse {
        get {
            return false;
        }
    }
    [Factory]
    public static PixelPyramidBuilder Create(IRenderTarget template = null) {
        PixelPyramidBuilder builder;
        if (template == null) {
            // With no template: extent 2^30, 256-pixel tiles, no padding, shape On.
            builder = new PixelPyramidBuilder(1073741824, 256, 0, SwitchState.On);
        } else {
            // A template supplies extent from Width, tile size from Top, padding from Left, and
            // its layer shape. Its georeference is then applied.
            builder = new PixelPyramidBuilder(template.Width, template.Top, template.Left, template.Layer.Shape);
            builder = builder.WithGeoref(template.Source);
        }
        return builder;
    }
    public PyramidSourceData AsPyramid() {
        return (PyramidSourceData)TryAcquire();
    }
    public virtual PyramidSourceData Save() {
        try {
            return new WriteBuffer(this);
        }
        catch (TinmanException e) {
            // If building the write buffer throws, the error is reported and the pyramid itself is
            // returned unsaved.
            TinmanException.ReportImpossible("PixelPyramid.Cache", e);
            return this;
        }
    }
    public virtual PyramidSourceData SaveWith(PyramidCache policy, int size) {
        return new CachedView(this, size, policy);
    }
    public Interval GetDistortion(int level, int x, int y) {
        Interval range;
        int size,
            scale;
        Rect2d bounds;
        if (rootLevel == int.MinValue) {
            // Example: tileSize 256 gives 2^30 / 256 = 2^22, so rootLevel 22.
            rootLevel = MathUtil.Log2((long)(1073741824 / tileSize));
            Raster georef = Georeference;
            if (georef != null) {
                distortion = georef.ToExtent();
            } else {
                distortion = null;
            }
        }
        if (distortion == null) {
            // Without a georeference there is no distortion to bound.
            return Interval.Unbounded;
        }
        // Example: rootLevel 22 at level 20 gives scale 4 and a tile side of 1024 units. Each
        // sampled distortion scale is multiplied by that factor.
        scale = 1 << rootLevel - level;
        size = scale * tileSize;
        bounds = Rect2d.FromOriginAndSize((double)(x * size), (double)(y * size), (double)size, (double)size);
        range = Interval.Empty;
        range = range.Include(distortion.CalculateDistortion(bounds.BottomLeft, null).Scale * scale);
        range = range.Include(distortion.CalculateDistortion(bounds.BottomRight, null).Scale * scale);
        range = range.Include(distortion.CalculateDistortion(bounds.TopLeft, null).Scale * scale);
        range = range.Include(distortion.CalculateDistortion(bounds.TopRight, null).Scale * scale);
        range = range.Include(distortion.CalculateDistortion(bounds.Center, null).Scale * scale);
        return range;
    }
    [Hook]
    public virtual void Draw(Orientation face, int level, int x, int y, ColorBuffer buffer, int offsetX = 0, int offsetY = 0) {
        // No pixels are written here, and the base only checks that updating is allowed.
        MapEntityExtensions.EnsureCanUpdate(this, "PixelPyramid.SetTileData");
    }
    public virtual PyramidSourceData Apply(Point levels, Interval range) {
        Point all = Point.Create(0, LevelCount - 1);
        Point clipped = levels.Intersect(all);
        PyramidSourceData result;
        // If the requested levels miss the pyramid entirely, the result is a constant pyramid
        // (color 0) with the same tile layout, and this pyramid is disposed even if building it
        // fails.
        if (clipped.IsEmpty) {
            try {
                result = Create().WithExtent(TileSize).WithTileSize(TileSize).WithPadding(Padding).WithPixelFormat(GridPosition.Shape).WithGeoref(Georeference).BuildTile(0L);
            }
            finally {
                Dispose();
            }
        } else {
            clipped = Point.Create(MathUtil.Clamp(levels.Start, 0, LevelCount - 1), MathUtil.Clamp(levels.End, 0, LevelCount - 1));
            // Returns itself when the range is Unit and every level is kept.
            if (range.IsSameAs(Interval.Unit) && clipped.IsSameAs(all)) {
                return this;
            }
            return new OffsetTileSource(this, clipped, range);
        }
        return result;
    }
    public virtual PyramidSourceData Clip(int size) {
        if (extent == size) {
            return this;
        }
        // Padding is removed, the pyramid is resized to the new extent, then the original padding
        // is restored.
        return new DownsampledLevel(Rotate(0), size).Rotate(padding);
    }
    public virtual PyramidSourceData Rotate(int pad) {
        // Returns itself when the padding already matches.
        if (pad == padding) {
            return this;
        }
        if (pad == 0) {
            TinmanException.Report("PixelPyramid.ToTilePad", null);
            return null;
        }
        return new ShadowTileSource(Rotate(0).Save(), pad);
    }
    public virtual PyramidSourceData Scale(int size) {
        if (size == tileSize) {
            return this;
        }
        bool shrink = size < tileSize;
        PyramidSourceData result = Rotate(0);
        if (shrink) {
            // When shrinking, the unpadded pyramid is saved before it is downsampled. The original
            // padding is put back at the end.
            result = result.Save();
        }
        result = new DownsampleTileSource(result, size);
        return result.Rotate(padding);
    }
    public override void Attach(Raster georef) {
        // Nothing to do when transforming the georeference to this grid gives back an equal
        // raster. Otherwise only the update check runs.
        if (EqualityHelper<INamedItem>.AreEqual((INamedItem)Raster.TransformFor(georef, GridPosition), (INamedItem)georef)) {
            return;
        }
        MapEntityExtensions.EnsureCanUpdate(this, "PixelPyramid.UpdateGeoref");
    }
    protected PixelPyramidBase(IRenderTarget template) : base(template) {
        rootLevel = int.MinValue;
    }
    protected PixelPyramidBase(SwitchState shape, int tileSize, int extent, int padding) : base(shape, tileSize, extent, padding) {
        rootLevel = int.MinValue;
    }
    protected override void ReleaseResources() {
        distortion = null;
        base.ReleaseResources();
    }
    private static readonly SingletonBase<PyramidDatasetLoader> datasetCache = new DefaultSingleton<PyramidDatasetLoader>();
}
