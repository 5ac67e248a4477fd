/// <summary>
/// Colors a target from one integer layer, chosen by kind, through a color ramp. Samples are mapped
/// to values with the canvas curve map, or with 0 to 1 for coverage, and the ramp's color at each
/// value is written. A missing layer fills the target with a single color instead.
/// </summary>
internal sealed class RampNode : PixelNodeBase
{
    private readonly bool adjust;
    private readonly INumber ramp;
    private readonly BufferOptions kind;

    public override ConfigValue ToConfig()
    {
        ConfigType schema;
        // Only coverage, displacement and elevation have schemas; any other kind serializes as an
        // empty value.
        if (kind == BufferOptions.Coverage)
        {
            schema = PixelSchema.Instance.GetInstance().CoverageSchema;
        }
        else if (kind == BufferOptions.Displacement)
        {
            schema = PixelSchema.Instance.GetInstance().DisplacementSchema;
        }
        else if (kind == BufferOptions.Elevation)
        {
            schema = PixelSchema.Instance.GetInstance().ElevationSchema;
        }
        else
        {
            return ConfigValue.EmptyValue;
        }

        return schema.Prototype().NewInstance()
            .SetConfigured("ramp", ramp)
            .SetBool("adjust", adjust)
            .Resolve(this);
    }

    public override BufferOptions Flags => kind;

    public override int Extent => 0;

    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        var range = kind == BufferOptions.Coverage ? new VerticalRange(0d, 1d) : target.Canvas.CurveMap;
        var colors = ramp;
        // Without a configured ramp, one is built over the range from Min to Max.
        if (colors == null)
            colors = ColorRamp.FromRange(-281474976710656L, -1L, range.Min, range.Max);

        if (adjust)
        {
            // Stretches the ramp's unit span onto Lower to Upper. For a unit of 0..1 and a range
            // of 100 to 300, scale is 1/200 = 0.005 and the offset is 0 - 100 * 0.005 = -0.5.
            var scale = colors.Unit.Length / (range.Upper - range.Lower);
            colors = colors.Transform(colors.Unit.Start - range.Lower * scale, scale);
        }

        var width = target.Width;
        var height = target.Height;

        // No allocated coverage means full coverage, so every pixel takes the color at the range's
        // maximum.
        if (kind == BufferOptions.Coverage && target.Canvas.HeightsIfAllocated == null)
        {
            buffer.FillValue(colors.ColorAt(range.Max), 0, 0, width, height, 1);
            return;
        }

        var layer = target.Canvas.GetLayer(kind) as IntSampleBuffer;
        // A missing layer, or one that does not hold integer samples, paints the color at the
        // range's minimum.
        if (layer == null)
        {
            buffer.FillValue(colors.ColorAt(range.Min), 0, 0, width, height, 1);
            return;
        }

        var samples = layer.Samples;
        var output = buffer.Samples;
        for (var y = 0; y < height; y++)
        {
            var src = layer.Offset(y);
            var dst = buffer.Offset(y);
            for (var x = 0; x < width; x++)
            {
                var sample = samples[src++];
                var value = range.ValueAt((long)sample);
                output[dst++] = colors.ColorAt(value);
            }
        }
    }

    internal RampNode(BufferOptions kind, INumber ramp, bool adjust)
    {
        this.kind = kind;
        this.ramp = ramp;
        this.adjust = adjust;
    }
}
