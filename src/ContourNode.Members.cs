/// <summary>
/// Draws contours over the source colours: pixels whose value lies inside the range take the fill
/// colour; pixels where the step index changes towards the right or lower neighbour take the line
/// colour.
/// </summary>
sealed partial class ContourNode
{
    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        this.source.Update(target, buffer);
        int width = target.Width;
        int height = target.Height;
        int[] steps = new int[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                steps[y * width + x] = this.range.IndexOf(this.ValueAt(target, x, y));
            }
        }
        long[] output = buffer.Samples;
        for (int y = 0; y < height; y++)
        {
            int dst = buffer.Offset(y);
            for (int x = 0; x < width; x++, dst++)
            {
                int step = steps[y * width + x];
                bool line = (x + 1 < width && steps[y * width + x + 1] != step) || (y + 1 < height && steps[(y + 1) * width + x] != step);
                if (line && this.colorLine != 0L)
                {
                    output[dst] = PackedColor.Blend(output[dst], this.colorLine);
                }
                else if (step == 0 && this.colorFill != 0L)
                {
                    output[dst] = PackedColor.Blend(output[dst], this.colorFill);
                }
            }
        }
    }

    /// <summary>Elevation in range units, slope in degrees, or the weight (0..1) of the material id.</summary>
    private double ValueAt(RenderTarget target, int x, int y)
    {
        HeightmapRegion canvas = target.Canvas;
        switch (this.value)
        {
            case Priority3.Elevation:
                return canvas.CurveMap.ValueAt(canvas.TintGrid.Samples[canvas.Offset(x, y)]);
            case Priority3.Slope:
                return target.Normals.Samples[target.Normals.Offset(x, y)];
            default:
                long packed = canvas.PackedGrid.Samples[canvas.Offset(x, y)];
                for (int i = 0; i < 4; i++)
                {
                    if (MaterialMath.GetChannel(packed, i) == this.material)
                    {
                        return ((packed >> (i << 3)) & 0xFFL) / 255d;
                    }
                }
                return 0d;
        }
    }
}
