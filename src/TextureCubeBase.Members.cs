/// <summary>The <see cref="IGridRange"/> and <see cref="IRasterNode"/> names of a cube texture.</summary>
internal abstract partial class TextureCubeBase
{
    protected TextureCubeBase(int size, PixelFormat format, int layers, bool hasMips)
    {
        this.size = size;
        texture = format;
        this.layers = layers;
        this.hasMips = hasMips;
    }

    PixelFormat IGridRange.Range => texture;

    bool IGridRange.IsEmpty => hasMips;

    /// <summary>The mip level count; 0 levels asked for give the full chain.</summary>
    int IGridRange.Span => RenderingUtil.ComputeMipCount(size, size, layers);

    int IRasterNode.MipLevels => size;
}
