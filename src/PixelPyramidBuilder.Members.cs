using System;

internal sealed partial class PixelPyramidBuilder
{
    RasterGridPosition ILayerInfo.Layer => Bounds;
}
