/// <summary>The <see cref="ISelector"/> view of a pixel node.</summary>
abstract partial class PixelNodeBase
{
    /// <summary>The extra border, in pixels, the node reads around a tile.</summary>
    public int Index => Extent;

    /// <summary>The layers the node reads.</summary>
    public BufferOptions Options => Flags;
}
