internal static partial class PyramidExtensions
{
    /// <summary>
    /// The pyramid resampled into geographic tiles of the given size and padding (Unproject).
    /// </summary>
    [Releases]
    [Configure]
    public static PyramidSourceData Resample(this PyramidSourceData pyramid, int tileSize, int padding, bool filter, bool wrap, int levels)
    {
        return Unproject(pyramid, tileSize, padding, filter, wrap, levels);
    }
}
