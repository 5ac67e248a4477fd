using System;

internal sealed partial class PixelPyramidBuilder
{
    RasterGridPosition ILayerInfo.Layer => Bounds;

    // The names the config reader uses for the same settings and builds.
    public PixelPyramidBuilder FullSize(int value) => WithExtent(value);

    public PixelPyramidBuilder Tile(int value) => WithTileSize(value);

    public PixelPyramidBuilder Pad(int value) => WithPadding(value);

    public PixelPyramidBuilder MapType(SwitchState value) => WithPixelFormat(value);

    public PixelPyramidBuilder GeoReference(Raster raster) => WithGeoref(raster);

    public PixelPyramidBuilder FileFormat(RenderFlags2 value) => WithFilter(value);

    public PyramidSourceData Constant(long first, long second) => BuildTileRange(first, second);

    public PyramidSourceData Memory(Fit format) => BuildPyramid(format);

    public IShapeTileSource MapShapes() => BuildView();

    public PixelPyramidDataset CreateDataset(FilePath path, Fit format, int timeout) => (PixelPyramidDataset)BuildFromDataset(path, format, timeout);
}
