/// <summary>
/// Fills float rasters with values sampled from a field.
/// </summary>
internal sealed partial class GridSampler : AdaptiveRasterizer<FloatRaster>
{
    #region Base overrides
    #region Properties

    #region HasLowerBound
    /// <summary>
    /// Gets a value indicating whether a lower bound exists.
    /// </summary>
    public override bool HasLowerBound => true;
    #endregion // HasLowerBound

    #region HasUpperBound
    /// <summary>
    /// Gets a value indicating whether an upper bound exists.
    /// </summary>
    public override bool HasUpperBound => true;
    #endregion // HasUpperBound
    #endregion // Properties

    #region Operations

    #region NextFor
    /// <summary>
    /// Gets the value range of the specified raster.
    /// </summary>
    public override Interval NextFor(FloatRaster raster)
    {
        var mapping = raster.ColorMap;

        // The range is the colour map applied to 0 and 16777215.
        return Interval.FromBounds(mapping.MapValue(0.0), mapping.MapValue(AudioChunk.MaxChannel));
    }
    #endregion // NextFor

    #region FillCell

    /// <summary>
    /// Fills the specified region with a single value.
    /// </summary>
    protected override void FillCell(
        FloatRaster raster,
        int x,
        int y,
        int width,
        int height,
        double value)
    {
        // Fills the width by height cells with one value.
        raster.FillValue((float) value, x, y, width, height, 1);
    }
    #endregion // FillCell

    #region FillRegion

    /// <summary>
    /// Fills the specified region by sampling the field on a regular grid.
    /// </summary>
    protected override void FillRegion(
        FloatRaster raster,
        int x,
        int y,
        int width,
        int height,
        double startX,
        double startY,
        double stepX,
        double stepY,
        double scale,
        bool supersample)
    {
        var samples = raster.Samples;

        var stride = raster.RowStride;

        var mapScale = raster.ColorMap.Scale;

        var index = raster.Offset(x, y);
        var sampleY = startY;

        // The outer loop steps rows, advancing sampleY by stepY and index by stride; the inner loop walks
        // width cells along a row, advancing sampleX by stepX.
        for (var i = 0; i < height; i++)
        {
            var sampleX = startX;

            for (var j = 0; j < width; j++)
            {
                // Each sample is the field value times scale.
                samples[index + j] = (float)(Field.Evaluate(sampleX, sampleY, mapScale) * scale);

                sampleX += stepX;
            }

            index += stride;

            sampleY += stepY;
        }
    }
    #endregion // FillRegion

    #region FillRegionMapped

    /// <summary>
    /// Fills the specified region by sampling the field at transformed positions.
    /// </summary>
    protected override void FillRegionMapped(
        FloatRaster raster,
        int x,
        int y,
        int width,
        int height,
        Matrix3 transform,
        double scale,
        bool supersample)
    {
        var samples = raster.Samples;

        var stride = raster.RowStride;

        var mapScale = raster.ColorMap.Scale;

        var index = raster.Offset(x, y);

        for (var i = 0; i < height; i++)
        {
            for (var j = 0; j < width; j++)
            {
                samples[index + j] =
                    (float)
                        (ShapeExtensions.MeasureLength(
                            Field,
                            transform.Transform(j, i, 1),
                            mapScale) * scale);
            }

            index += stride;
        }
    }
    #endregion // FillRegionMapped
    #endregion // Operations
    #endregion // Base overrides
}
