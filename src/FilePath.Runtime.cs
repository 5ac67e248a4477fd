internal sealed partial class FilePath
{
    /// <summary>
    /// Log channel of the path helpers.
    /// </summary>
    public static readonly LogChannel Log = LogFactory.GetChannel("Tinman.Core.IO.Files.Path");
}
