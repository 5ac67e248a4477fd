/// <summary>
/// Colors the target from the canvas texture, or from material data when a palette is set. Without
/// a palette, the mask grid is copied straight into the buffer. With one, the palette turns each
/// packed sample into a color, and Flags reports Material or Texture to match.
/// </summary>
internal sealed class TextureNode : PixelNodeBase
{
    private readonly MaterialPalette palette;

    public override ConfigValue ToConfig()
    {
        return PixelSchema.Instance.GetInstance().TextureSchema.Prototype().NewInstance()
            .SetConfigured("material", palette)
            .Resolve(this);
    }

    public override BufferOptions Flags => palette != null ? BufferOptions.Material : BufferOptions.Texture;

    public override int Extent => 0;

    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        if (palette == null)
        {
            target.Canvas.MaskGrid.CopyTo(buffer, 0, 0, -1, -1, 0, 0, 1, 1, ErrorCode.None);
            return;
        }

        var packed = target.Canvas.PackedGrid.Samples;
        var output = buffer.Samples;
        var width = target.Width;
        var height = target.Height;

        for (var y = 0; y < height; y++)
        {
            var src = target.Canvas.Offset(y);
            var dst = buffer.Offset(y);
            for (var x = 0; x < width; x++)
            {
                // Source offsets come from the canvas and destination offsets from the buffer, one
                // row at a time.
                output[dst] = palette.MixColor(packed[src]);
                dst++;
                src++;
            }
        }
    }

    internal TextureNode(MaterialPalette palette)
    {
        this.palette = palette;
    }
}
