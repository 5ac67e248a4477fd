internal sealed partial class PixelPyramidBuilder : ILayerInfo {
    /// <summary>
    /// Starts as RenderFlags2.Default and is replaced by WithFilter. Every With method changes this
    /// builder and returns it, so settings carry over between builds.
    /// </summary>
    private RenderFlags2 flags;
    private int extent;
    private Raster georef;
    private int padding;
    private int tileSize;
    private SwitchState shape;
    public RasterGridPosition Bounds {
        get {
            // Always a 2^30-square grid of the current shape, whatever the extent set.
            return RasterGridPosition.CreateShaped(shape, 1073741824, 1073741824, Visibility.Hidden);
        }
    }
    [Configure]
    [Factory]
    public PyramidSourceData BuildTile(long color) {
        // One color is built as a range whose two ends are equal.
        return BuildTileRange(color, color);
    }
    [Configure]
    [Factory]
    public PyramidSourceData BuildTileRange(long first, long second) {
        return new ConstantPyramid(shape, tileSize, extent, padding, first, second, georef);
    }
    [Configure]
    [Factory]
    public IPyramidDataset BuildFromDataset(FilePath path, Fit format = Fit.terrain, int timeout = 0) {
        PyramidDatasetLoader loader = PixelPyramidBase.DatasetCache;
        loader.Enter();
        try {
            // If the dataset cannot be had within the timeout, the call fails with a Locked error.
            // The loader is exited in every case.
            if (!loader.WaitFor(path, timeout)) {
                throw ArchiveIoException.FromKind("PixelPyramidBuilder.Dataset", path, FileErrorCode.Locked);
            }
            // The file is opened for writing and updating without sharing. BuildFromStream then
            // enters the loader again inside this one.
            return BuildFromStream(PathExtensions.CreateFile(path, FileFlags.Write | FileFlags.Update | FileFlags.NoShare), format);
        }
        finally {
            loader.Exit();
        }
    }
    [Configure]
    [Factory]
    public IPyramidDataset BuildFromStream([Borrowed] FileHandle file, Fit format = Fit.terrain) {
        PyramidDatasetLoader loader = PixelPyramidBase.DatasetCache;
        loader.Enter();
        try {
            PixelPyramidDataset dataset = PixelPyramidDataset.Open(new CachedStream(file), extent, tileSize, padding, shape, format, flags);
            if (georef != null) {
                try {
                    dataset.Attach(georef);
                }
                catch (TinmanException e) {
                    // An attach failure is reported and null returned, and the dataset is not
                    // added to the loader.
                    TinmanException.ReportImpossible("PixelPyramidBuilder.Dataset", e);
                    return null;
                }
            }
            // The dataset is flushed before it is registered with the shared loader.
            dataset.Flush();
            loader.Add(dataset);
            return dataset;
        }
        finally {
            loader.Exit();
        }
    }
    [Configure]
    [Factory]
    public PyramidSourceData BuildPyramid(Fit format = Fit.pyramid) {
        return new PyramidTileCache(shape, tileSize, extent, padding, georef, format, flags);
    }
    [Configure]
    [Factory]
    public IShapeTileSource BuildView() {
        // A view needs a georeference, so a default is filled in if none has been set.
        EnsureGeoref();
        return new TileCache(shape, georef, tileSize, padding, extent);
    }
    public PixelPyramidBuilder WithFilter(RenderFlags2 value) {
        flags = value;
        return this;
    }
    public PixelPyramidBuilder WithExtent(int value) {
        extent = value;
        return this;
    }
    public PixelPyramidBuilder WithGeoref(Raster raster) {
        if (raster != null) {
            // A non-null raster sets the shape from its dimension. The stored georeference is the
            // raster transformed to the bounds of that shape, and a null raster is passed to
            // TransformFor unchanged.
            shape = raster.Dimension;
        }
        georef = Raster.TransformFor(raster, Bounds);
        return this;
    }
    public PixelPyramidBuilder EnsureGeoref() {
        if (georef != null) {
            return this;
        }
        // Without a georef, shape On falls back to Ungeoreferenced and any other shape to
        // WebMercator.
        if (shape == SwitchState.On) {
            georef = Raster.Ungeoreferenced;
        } else {
            georef = Raster.WebMercator;
        }
        return this;
    }
    public PixelPyramidBuilder WithPadding(int value) {
        padding = value;
        return this;
    }
    public PixelPyramidBuilder WithTileSize(int value) {
        tileSize = value;
        return this;
    }
    public PixelPyramidBuilder WithPixelFormat(SwitchState value) {
        shape = value;
        // Changing the shape drops a georeference whose dimension no longer matches.
        if (georef != null && georef.Dimension != value) {
            georef = null;
        }
        return this;
    }
    internal PixelPyramidBuilder(int extent, int tileSize, int padding, SwitchState shape) {
        this.extent = extent;
        this.tileSize = tileSize;
        this.padding = padding;
        this.shape = shape;
        flags = RenderFlags2.Default;
    }
}
