/// <summary>The header of a TXB stream: size, mipmap count, texel format and flag.</summary>
internal sealed class TexelBufferInfo : IGridLayout
{
    private readonly int width;
    private readonly int height;
    private readonly int levels;
    private readonly PixelFormat format;

    public TexelBufferInfo(int width, int height, int levels, PixelFormat format, bool enabled)
    {
        this.width = width;
        this.height = height;
        this.levels = levels;
        this.format = format;
        IsEnabled = enabled;
    }

    // Same slots as SampleLevel's IGridLayout view: width, height and level count.
    public PixelFormat Frame { get { return format; } }
    public int Spacing { get { return width; } }
    public int Columns { get { return height; } }
    public int Rows { get { return levels; } }
    public bool IsEnabled { get; set; }
}
