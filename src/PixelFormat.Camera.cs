internal sealed partial class PixelFormat
{
    /// <summary>An empty texel buffer of this format with the given level count (0 for the full chain).</summary>
    public SampleLevel CreateTexture(int width, int height, int levels) => TxlEmptyBuffer(width, height, levels);
}
