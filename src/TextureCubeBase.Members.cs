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

    /// <summary>The mip level count.</summary>
    int IGridRange.Span => layers;

    int IRasterNode.MipLevels => size;
}
