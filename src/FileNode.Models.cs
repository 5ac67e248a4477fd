internal abstract partial class FileNode
{
    /// <summary>The error for a path that no format of the group reads.</summary>
    public static ArchiveIoException FormatNotFound(string source, FilePath path, string format, bool isFile, string extension)
    {
        return CreateError(source, path, format, !isFile, extension);
    }

    /// <summary>Whether this format reads a file (or, when isFile is false, a directory) with the extension.</summary>
    public bool MatchesExtension(string extension, bool isFile)
    {
        return Matches(extension, !isFile);
    }
}
