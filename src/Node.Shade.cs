/// <summary>
/// Paints a color band over the source image for pixels whose elevation lies between elevationFrom
/// and elevationTo. Inside the band the color runs from colorFrom to colorTo along a power curve.
/// Outside the band it fades over the falloff distance, and beyond that the pixel keeps whatever
/// the source drew.
/// </summary>
internal sealed class ShadeNode : PixelNodeBase
{
    private readonly long colorFrom;
    private readonly long colorTo;
    private readonly double elevationFrom;
    private readonly double elevationTo;
    private readonly double inverseRange;
    private readonly double falloff;
    private readonly double falloffNormalized;
    private readonly double power;
    private readonly ISelector source;

    public override ConfigValue ToConfig()
    {
        return PixelSchema.Instance.GetInstance().ShadeSchema.Prototype().NewInstance()
            .SetConfigured("source", source)
            .SetChild("colorFrom", PackedColor.BaseColors.ToValue(colorFrom))
            .SetChild("colorTo", PackedColor.BaseColors.ToValue(colorTo))
            .SetChild("elevationFrom", ConfigValue.NewNumber(elevationFrom))
            .SetChild("elevationTo", ConfigValue.NewNumber(elevationTo))
            .SetChild("falloff", ConfigValue.NewNumber(falloff))
            .SetChild("power", ConfigValue.NewNumber(power))
            .Resolve(this);
    }

    public override BufferOptions Flags => source.Options | BufferOptions.Elevation;

    public override int Extent => source.Index;

    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        // The source draws into the buffer first, and the shading is blended on top of it.
        source.Update(target, buffer);

        var canvas = target.Canvas;
        var width = target.Width;
        var height = target.Height;
        var range = canvas.CurveMap;
        var heights = canvas.TintGrid.Samples;
        var output = buffer.Samples;

        for (var y = 0; y < height; y++)
        {
            var src = canvas.Offset(y);
            // dst starts one before the row so that the increment at the top of the loop keeps it
            // in step even when a pixel is skipped with continue.
            var dst = buffer.Offset(y) - 1;
            for (var x = 0; x < width; x++)
            {
                dst++;
                // weight is the elevation's position in the band: 0 at elevationFrom and 1 at
                // elevationTo. For example, with a band from 100 to 200, an elevation of 150 gives
                // 0.5.
                var weight = (range.ValueAt((long)heights[src++]) - elevationFrom) * inverseRange;
                long color;
                if (weight >= 0d && weight <= 1d)
                {
                    weight = MathUtil.Pow(weight, power);
                    color = PackedColor.LerpPrecise(colorFrom, colorTo, weight);
                    // Inside the band, the blend strength is the interpolated color's own alpha.
                    weight = PackedColor.GetAlphaFloat(color);
                }
                else
                {
                    if (weight < 0d)
                    {
                        // With falloff 20 and a band from 100 to 200, falloffNormalized is 0.2. An
                        // elevation of 90 gives -0.1, which is inside the fade, and 0.1 / 0.2 =
                        // 0.5 goes to SmoothStep. An elevation of 70 gives -0.3 and is skipped.
                        if (weight < -falloffNormalized)
                            continue;

                        color = colorFrom;
                        weight = -weight;
                    }
                    else
                    {
                        weight--;
                        if (weight > falloffNormalized)
                            continue;

                        color = colorTo;
                    }

                    weight = (1d - MathUtil.SmoothStep(weight / falloffNormalized)) * PackedColor.GetAlphaFloat(color);
                }

                output[dst] = PackedColor.LerpPrecise(output[dst], color | -281474976710656L, weight);
            }
        }
    }

    internal ShadeNode(ISelector source, long colorFrom, long colorTo, double elevationFrom, double elevationTo, double falloff, double power)
    {
        this.source = source;
        this.colorFrom = colorFrom;
        this.colorTo = colorTo;
        this.elevationFrom = elevationFrom;
        this.elevationTo = elevationTo;
        this.falloff = falloff;
        this.power = power;
        // falloff is given in elevation units and normalized here to band widths. Abs keeps it
        // positive when elevationTo is below elevationFrom.
        inverseRange = 1d / (elevationTo - elevationFrom);
        falloffNormalized = MathUtil.Abs(falloff * inverseRange);
    }
}
