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
        int n,
        int x,
        int y,
        int w,
        double f)
    {
        // Fills w cells on a single row with one value.
        raster.FillValue((float) f, n, x, y, w, 1);
    }
    #endregion // FillCell

    #region FillRegion

    /// <summary>
    /// Fills the specified region by sampling the field on a regular grid.
    /// </summary>
    protected override void FillRegion(
        FloatRaster raster,
        int s,
        int x,
        int y,
        int w,
        double f,
        double d,
        double sx,
        double sy,
        double r,
        bool flag)
    {
        var samples = raster.Samples;

        var stride = raster.RowStride;

        var scale = raster.ColorMap.Scale;

        var index = raster.Offset(s, x);
        var fe = d;

        // The outer loop steps rows, advancing fe by sy and index by stride; the inner loop walks
        // y cells along a row, advancing fi by sx.
        for (var i = 0; i < w; i++)
        {
            var fi = f;

            for (var j = 0; j < y; j++)
            {
                // Each sample is the field value times r.
                samples[index + j] = (float)(Field.Evaluate(fi, fe, scale) * r);

                fi += sx;
            }

            index += stride;

            fe += sy;
        }
    }
    #endregion // FillRegion

    #region FillRegionMapped

    /// <summary>
    /// Fills the specified region by sampling the field at transformed positions.
    /// </summary>
    protected override void FillRegionMapped(
        FloatRaster raster,
        int s,
        int x,
        int y,
        int w,
        Matrix3 transform,
        double factor,
        bool flag)
    {
        var samples = raster.Samples;

        var stride = raster.RowStride;

        var scale = raster.ColorMap.Scale;

        var index = raster.Offset(s, x);

        for (var i = 0; i < w; i++)
        {
            for (var j = 0; j < y; j++)
            {
                samples[index + j] =
                    (float)
                        (ShapeExtensions.MeasureLength(
                            Field,
                            transform.Transform(j, i, 1),
                            scale) * factor);
            }

            index += stride;
        }
    }
    #endregion // FillRegionMapped
    #endregion // Operations
    #endregion // Base overrides
}
