/// <summary>The names the model readers use for their source files.</summary>
internal sealed partial class FilePath
{
    /// <summary>The path without its suffix after the last marker (see RemoveExtension).</summary>
    public FilePath BeforeLast(char marker) => RemoveExtension(marker);
}
