/// <summary>
/// Wraps a pyramid with a level shift and a value interval. Apply forwards the combined levels and
/// values to the wrapped source. Clip, Rotate and Scale rebuild through
/// PyramidExtensions.ReprojectTo with an adjusted level shift, and growing the extent goes to the
/// base class instead. Each call returns this wrapper when nothing changes, and otherwise disposes
/// it in a finally block, so the disposal happens even when the rebuild throws.
/// </summary>
internal sealed class OffsetTileSource : DelegatingLayer<PyramidSourceData> {
    private readonly Interval valueShift;
    private readonly Point levelShift;
    public override PyramidSourceData Apply(Point levels, Interval values) {
        // When the requested levels, taken within this wrapper's, are the ones already applied and
        // the value range is the one already applied, this wrapper already answers the request.
        if (levels.Combine(levelShift).Matches(levelShift) && values.Matches(valueShift)) {
            return this;
        }
        try {
            return wrapped.AsPyramid().Apply(levels.Combine(levelShift), values.Combine(valueShift));
        } finally {
            Dispose();
        }
    }
    public override PyramidSourceData Clip(int value) {
        if (value == size) {
            return this;
        }
        if (value > size) {
            return base.Clip(value);
        }
        PyramidSourceData pyramid = wrapped.AsPyramid();
        try {
            // Shrinking the extent lowers the Y level by the log of the ratio, e.g. size 1024 to
            // 256 subtracts 2.
            return PyramidExtensions.ReprojectTo(pyramid, Point.Of(levelShift.X, levelShift.Y - MathUtil.Log2((long)(size / value))));
        } finally {
            Dispose();
        }
    }
    public override PyramidSourceData Rotate(int value) {
        if (value == pad) {
            return this;
        }
        PyramidSourceData pyramid = wrapped.AsPyramid();
        try {
            return PyramidExtensions.ReprojectTo(pyramid.Rotate(value), levelShift);
        } finally {
            Dispose();
        }
    }
    public override PyramidSourceData Scale(int value) {
        if (value == tileSize) {
            return this;
        }
        PyramidSourceData pyramid = wrapped.AsPyramid();
        try {
            int delta;
            if (value > tileSize) {
                // Example: tile size 256 to 512 gives delta -1, and 256 to 128 gives +1. Both
                // level components move by it.
                delta = -MathUtil.Log2((long)(value / tileSize));
            } else {
                delta = MathUtil.Log2((long)(tileSize / value));
            }
            return PyramidExtensions.ReprojectTo(pyramid.Scale(value), Point.Of(levelShift.X + delta, levelShift.Y + delta));
        } finally {
            Dispose();
        }
    }
    internal OffsetTileSource([Borrowed] PyramidSourceData source, Point levels, Interval values) : base(source, source.Layer.State, source.Top, PyramidInfoExtensions.GetLevelWidth((IRenderTarget)source, levels.Y), source.Left) {
        levelShift = levels;
        valueShift = values;
    }
}
