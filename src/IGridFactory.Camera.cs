internal partial interface IGridFactory
{
    /// <summary>The format the device uses for the wanted one (Transform).</summary>
    PixelFormat SelectFormat(PixelFormat format, bool linear, PixelFormat fallback = null) => Transform(format, linear, fallback);
}
