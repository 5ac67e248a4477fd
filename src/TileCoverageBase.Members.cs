using System;

internal abstract partial class TileCoverageBase
{
    int Region.RowCount => Height;

    SwitchState Region.Columns => Kind;

    int Region.ColumnCount => Width;

    RasterGridPosition ILayerInfo.Layer => Bounds;
}
