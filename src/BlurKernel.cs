using System;

/// <summary>
/// A box blur of one integer layer (elevation or displacement) of a block: each cell becomes the
/// mean of the cells within radius along x, then along y. Edge cells repeat outwards.
/// </summary>
internal sealed class BlurKernel : ICubemapRenderOp
{
    private readonly int radius;
    private readonly BufferOptions layers;

    private BlurKernel(int radius, BufferOptions layers)
    {
        this.radius = radius;
        this.layers = layers;
    }

    [Factory]
    public static ICubemapRenderOp Create(int radius, BufferOptions layers)
    {
        return radius <= 0 ? RenderOps.None : new BlurKernel(radius, layers);
    }

    /// <summary>The border the block is read with: the radius.</summary>
    public int Length => radius;

    public ConfigValue ToConfig()
    {
        return RenderOpSerializer.Instance.GetInstance().BlurType.CreateValue().NewInstance()
            .SetLong("radius", radius)
            .SetChild("layers", LayerSet.Descriptor.ToValue(layers))
            .Resolve(this);
    }

    public void Draw(CubemapRect rect, HeightmapRegion region)
    {
        int[] values = layers == BufferOptions.Displacement ? region.SlopeValues : layers == BufferOptions.Elevation ? region.TintValues : null;
        if (values == null)
        {
            return;
        }
        int width = region.Width;
        int height = region.Height;
        int[] line = new int[MathUtil.Max(width, height)];
        for (int y = 0; y < height; y++)
        {
            Blur(values, region.Offset(0, y), 1, width, line);
        }
        for (int x = 0; x < width; x++)
        {
            Blur(values, region.Offset(x, 0), region.Stride, height, line);
        }
    }

    /// <summary>Blurs count values from start, step apart, in place, with a running sum.</summary>
    private void Blur(int[] values, int start, int step, int count, int[] line)
    {
        for (int i = 0; i < count; i++)
        {
            line[i] = values[start + i * step];
        }
        long sum = 0;
        for (int k = -radius; k <= radius; k++)
        {
            sum += line[MathUtil.Clamp(k, 0, count - 1)];
        }
        int window = 2 * radius + 1;
        for (int i = 0; i < count; i++)
        {
            values[start + i * step] = (int)(sum / window);
            sum += line[MathUtil.Min(i + radius + 1, count - 1)] - line[MathUtil.Max(i - radius, 0)];
        }
    }
}
