/// <summary>The state of a TIFF reader that its constructor sets up.</summary>
internal sealed partial class TiffRasterReader
{
    /// <summary>The samples each pixel of the file has: Gray (ttv) or Rgb (tty), plus Alpha (ttx).</summary>
    private RenderFlags2 fileTraits;
}
