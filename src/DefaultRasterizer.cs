/// <summary>
/// Rasterizes glyph and path sources. Glyphs are measured and drawn through their Value, and a
/// TinmanException is logged as a warning and answered with an empty rectangle or with a fill of
/// the glyph's Id. Paths are routed into the target region by their Router and measure as empty.
/// </summary>
internal sealed class DefaultRasterizer : TypedRasterizer<SourceBase2>
{
    public override bool Accepts(IVersionStamp source)
    {
        return source is GlyphSource || source is PathSource;
    }

    protected override Rect2f MeasureSource(SourceBase2 source)
    {
        GlyphSource glyph;
        if ((glyph = source as GlyphSource) is object)
        {
            IMeasurement measurement;
            try
            {
                measurement = glyph.Value.Measure();
            }
            catch (TinmanException ex)
            {
                if (Logger.IsWarnEnabled(DefaultRasterizer.Log))
                {
                    Logger.Warn(DefaultRasterizer.Log, ex);
                }
                return Rect2f.Empty;
            }
            // Size is the measured Count and Precision divided by Scale, e.g. Count 64 at Scale 2
            // gives a width of 32.
            return Rect2f.FromOriginAndSize(0f, 0f, measurement.Count / glyph.Scale, measurement.Precision / glyph.Scale);
        }
        return Rect2f.Empty;
    }

    protected override void RasterizeTyped(SourceBase2 source, Rect2f area, ColorBuffer target, Rect region)
    {
        // All drawing below goes through this view of target cropped to region.
        ColorBuffer view = (ColorBuffer)target.Crop(region.Left, region.Top, region.Width, region.Height);
        view.Resize(0, 0, -1, -1, 1);
        GlyphSource glyph;
        PathSource path;
        if ((glyph = source as GlyphSource) is object)
        {
            try
            {
                RasterExtensions2.ReadAll((IGridLayout2)view, glyph.Value.Normalize());
            }
            catch (TinmanException ex)
            {
                if (Logger.IsWarnEnabled(DefaultRasterizer.Log))
                {
                    Logger.Warn(DefaultRasterizer.Log, ex);
                }
                // On failure the view is filled with the glyph's Id instead.
                view.FillValue(glyph.Id, 0, 0, -1, -1, 1);
            }
        }
        else
        {
            if ((path = source as PathSource) is object)
            {
                // The float area becomes a double rectangle built from its bottom-left and
                // top-right corners before routing.
                path.Router.TryRoute(view, Rect2d.FromCorners(Converter.ToDouble(area.BottomLeft), Converter.ToDouble(area.TopRight)), 1d, Visibility.Hidden, Orientation.Unspecified, null);
            }
        }
    }

    public DefaultRasterizer()
    {
    }

    /// <summary>
    /// Shared channel that both glyph branches check before logging a warning.
    /// </summary>
    public static readonly LogChannel Log = LogFactory.GetChannel("Tinman.Engine.Drawing.VisualRasterizer_Default");
}
