static class FileSystemExtensions {

    public static void RequireValidPath(this IFileSystem a, string msg, FilePath path) {
        if (a.IsValidPath(path)) { return; }
        throw ArchiveIoException.ForInvalidPath(msg, path.ToString());
    }
}
