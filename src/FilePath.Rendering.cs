internal sealed partial class FilePath
{
    /// <summary>The path without the text after the last marker (RemoveExtension).</summary>
    public FilePath StripExtension(char marker) => RemoveExtension(marker);
}
