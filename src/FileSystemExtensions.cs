/// <summary>
/// Throws an invalid-path error with msg and the path text unless IsValidPath accepts the path.
/// </summary>
static class FileSystemExtensions {

    public static void RequireValidPath(this IFileSystem fileSystem, string msg, FilePath path) {
        if (fileSystem.IsValidPath(path)) { return; }
        throw ArchiveIoException.ForInvalidPath(msg, path.ToString());
    }
}
