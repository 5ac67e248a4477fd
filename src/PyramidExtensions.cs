internal static partial class PyramidExtensions {
    [Configure]
    [Releases]
    public static PyramidSourceData Blend(this PyramidSourceData first, [Borrowed] PyramidSourceData second, ColorOperation mode = ColorOperation.Alpha, Toggle toggle = Toggle.Off, int bias = 0) {
        // Both inputs are brought to the larger Width, Top and Left of the two: Scale uses Top and
        // Rotate uses Left.
        int width = MathUtil.Max(first.Width, second.Width);
        int top = MathUtil.Max(first.Top, second.Top);
        int left = MathUtil.Max(first.Left, second.Left);
        PyramidSourceData a = first.Scale(top);
        PyramidSourceData b = second.Scale(top);
        // Bias picks which side is clipped to the common width. Zero clips both, positive clips
        // only the first, and negative clips only the second.
        if (bias >= 0) {
            a = a.Clip(width);
        }
        if (bias <= 0) {
            b = b.Clip(width);
        }
        a = a.Rotate(left);
        b = b.Rotate(left);
        return new BlendedSource(a, b, mode, toggle, bias);
    }
    [Configure]
    public static Drawing CreateMosaic(this PyramidSourceData pyramid, PyramidSourceData target = null, int level = 0, ISequence<PatchKey> keys = null, IMatchTest<PatchKey> filter = null) {
        // The target is kept only if it casts to a pyramid, and the source is acquired.
        return new CopyTilesTask(keys, filter, level, pyramid.AsPyramid(), DisposableHelper<PyramidSourceData>.TryCast((object)target));
    }
    [Configure]
    public static Drawing CreateSource(this PyramidSourceData pyramid, PlanTier tier = PlanTier.Default) {
        return new PixelPyramidDownsample(pyramid.AsPyramid(), tier);
    }
    [Releases]
    [Configure]
    public static IProcessingView CreateView(this PyramidSourceData pyramid, CommandCallback callback = null, object state = null) {
        return new ProcessingTileSource(pyramid, callback, state);
    }
    [Releases]
    [Configure]
    public static IPixelAdapter CreateAdapter(this PyramidSourceData pyramid, PixelFormat format) {
        // The level count comes from the pyramid's Top and the pixel size of the format.
        return new PixelAdapter(pyramid, format, RenderingUtil.ComputeMaxLevels(pyramid.Top, format.PixelSize));
    }
    [Synchronized]
    public static void WriteTile(this PyramidSourceData pyramid, PatchKey key, ColorBuffer buffer, int x = 0, int y = 0) {
        pyramid.Draw(key.Face, key.Level, key.X, key.Y, buffer, x, y);
    }
    [Releases]
    [Configure]
    public static PyramidSourceData ReprojectTo(this PyramidSourceData pyramid, Point levels) {
        // Keeps the full value range and clips only the levels.
        return pyramid.Apply(levels, Interval.Unbounded);
    }
    [Releases]
    [Configure]
    public static PyramidSourceData Reproject(this PyramidSourceData pyramid, Interval range) {
        // Keeps every level and maps only the value range.
        return pyramid.Apply(Point.All, range);
    }
    public static IUnitValue CreateTransform(this PyramidSourceData pyramid, int level, CubemapRect rect) {
        return new TileRequest(pyramid, level, rect);
    }
    [Releases]
    [Configure]
    public static PyramidSourceData Unproject(this PyramidSourceData pyramid, int tileSize = 256, int padding = 0, bool filter = true, bool wrap = true, int levels = 0) {
        try {
            // The input is disposed in the finally on every path, this one included, so what is
            // returned is the reference obtained through AsPyramid.
            if (pyramid.Layer.Shape != SwitchState.Off) {
                return pyramid.AsPyramid();
            }
            if (pyramid.Source == null) {
                throw GeorefException.Create("IPixelPyramidExtensions.Unproject", "no geo-reference");
            }
            // The target georeference is the source coordinate system with its projection removed.
            Raster geographic = new Raster(pyramid.Source.CoordSystem.WithoutProjection(), (IOrigin)null, (string)null);
            bool autoLevels;
            if (levels == 0) {
                autoLevels = true;
                // 5.36870912e+08 is 2^29, the center of the 2^30 extent.
                Point2 center = new Point2(5.36870912e+08, 5.36870912e+08);
                double targetScale = geographic.ToExtent().CalculateDistortion(center, null).Scale;
                double sourceScale = pyramid.Source.ToExtent().CalculateDistortion(center, null).Scale;
                if (!MathUtil.IsFinite(targetScale) || !MathUtil.IsFinite(sourceScale)) {
                    throw GeorefException.Create("IPixelPyramidExtensions.Unproject", (string)null);
                }
                // Dividing by ln 2 turns this into log2. Example: a scale ratio of 1, Width 4096
                // and tileSize 256 gives 4096/256 = 16, and log2 16 = 4, plus 1 makes 5 levels.
                // The clamp keeps the count between 1 and the full 2^30 extent.
                levels = (int)(MathUtil.Ceiling(MathUtil.Log(MathUtil.Clamp(targetScale / sourceScale * pyramid.Width, tileSize, 1.073741824e+09) / tileSize) / 0.6931471805599453) + 1d);
            } else {
                autoLevels = false;
            }
            // Reprojection reads from an unpadded, saved copy of the source.
            return new PixelPyramid(pyramid.AsPyramid().Rotate(0).Save(), tileSize, padding, levels, autoLevels, wrap, filter, geographic);
        }
        finally {
            pyramid.Dispose();
        }
    }
}
