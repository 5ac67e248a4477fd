/*
 * Single-channel raster of slope angles in degrees, kept between 0 and 90. ComputeOrientation
 * derives them from a signed integer height raster, AssignRow and ReplaceItem convert rows to and
 * from chunk integers through the current mappings, and views share the parent's storage.
 */
using System;

internal sealed class EdgeAngleLayer : FloatSampleBuffer {
    public override RenderFlags2 Format => RenderFlags2.EdgeAngle;

    public EdgeAngleLayer(int width, int height) : base(width, height, 1) {
        ColorMap = DefaultRange;
    }

    /// <summary>
    /// Neighbours are clamped at the borders, so edge cells use a one-step difference instead of a
    /// two-step one; src must be at least as large as this layer.
    /// </summary>
    public void ComputeOrientation(SignedIntRaster src, AspectRatio ratio) {
        var srcData = src.Samples;
        var k = ratio.Denominator;

        for (var y = 0; y < RowCount; ++y) {
            var dstI = Offset(y);
            for (var x = 0; x < ColumnCount; ++x) {
                var l = MathUtil.Max(0, x - 1);
                var r = MathUtil.Min(ColumnCount - 1, x + 1);
                var u = MathUtil.Max(0, y - 1);
                var d = MathUtil.Min(RowCount - 1, y + 1);

                var t = srcData[src.Offset(x, u)];
                var l2 = srcData[src.Offset(l, y)];
                var r2 = srcData[src.Offset(r, y)];
                var b = srcData[src.Offset(x, d)];

                // Height gradients are scaled by Denominator, with Numerator as the vertical part.
                // Example: r2 - l2 = 2 over r - l = 2 with both factors 1 gives a0 = 1, m = √2, so
                // 45 degrees; a flat patch gives 0.
                double a0 = ((r2 - l2) * k) / (r - l);
                double b0 = ((b - t) * k) / (d - u);
                double c0 = ratio.Numerator;

                var m = MathUtil.Sqrt(a0 * a0 + b0 * b0 + c0 * c0);
                // A negative Numerator would give angles above 90, which the clamp turns into 90.
                Storage[dstI++] = (float) MathUtil.Clamp(MathUtil.Acos(c0 / m) * (180.0 / Math.PI), 0.0, 90.0);
            }
        }
    }

    public override void Move(double scale, double offset = 0.0) {
        ScaleClamped(scale, offset, 0f, 90f);
    }

    /// <summary>
    /// Negative chunk values read as 0 degrees instead of going through the mapping.
    /// </summary>
    public override void AssignRow(int y, AudioChunk chunk) {
        var dstI = Offset(y);
        for (var x = 0; x < ColumnCount; ++x) {
            var value = chunk.GetValue(x);
            Storage[dstI++] = (float) (value < 0 ? 0.0 : value * MapOffset.Scale + MapOffset.Shift);
        }
    }

    public override void ReplaceItem(int y, AudioChunk chunk) {
        var dstI = Offset(y);
        for (var x = 0; x < ColumnCount; ++x) {
            chunk.SetValue(x,    
                  (int) MathUtil.Clamp(Storage[dstI++] * MapScale.Scale + MapScale.Shift + 0.5, 0, 0x00_FF_FF_FF),
                  0xFF_FF_FF);
        }
    }

    protected override SampleBuffer<float> CreateBuffer(int width, int height) =>
        new EdgeAngleLayer(width, height);

    protected override SampleBuffer<float> CreateView(int width, int height, int start, int stride) =>
        new EdgeAngleLayer(width, height, start, stride, Storage) { ColorMap = ColorMap };

    private EdgeAngleLayer(int width, int height, int start, int stride, float[] storage) :
        base(width, height, start, stride, 1, storage)
    {
        ColorMap = DefaultRange;
    }

    public static readonly ColorMapping DefaultRange
        = new ColorMapping(0.0, 90.0, 0.0, 0xFF_FF_FF);
}
