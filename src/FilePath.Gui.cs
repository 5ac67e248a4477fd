/// <summary>The relative path a file view shows under its owner folder.</summary>
internal partial class FilePath
{
    public FilePath RelativeTo(FilePath basePath, FilePath fallback, bool ignoreCase) => GetRelative(basePath, fallback, ignoreCase);
}
