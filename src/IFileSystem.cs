/// <summary>
/// A file system: the directories and files under the paths it handles.
/// </summary>
internal interface IFileSystem
{
    FilePath CurrentDirectory { get; set; }

    bool IsValidPath(FilePath path);

    void CreateDirectory(FilePath path);

    bool DeleteDirectory(FilePath path);

    bool DirectoryExists(FilePath path);

    bool DeleteFile(FilePath path);

    bool FileExists(FilePath path);

    FileHandle OpenFile(FilePath path, FileFlags flags);

    FilePath[] ListDirectories(FilePath path, string pattern = null, bool recurse = true);

    FilePath[] ListFiles(FilePath path, string pattern = null, bool recurse = true);

    FilePath Rename(FilePath path, string name);

    long GetFreeSpace(FilePath path);

    FilePath WorkingDirectory => CurrentDirectory;

    void DirectoryCreate(FilePath path) => CreateDirectory(path);

    bool DirectoryDelete(FilePath path) => DeleteDirectory(path);

    bool FileDelete(FilePath path) => DeleteFile(path);

    FileHandle FileNew(FilePath path, FileFlags flags) => OpenFile(path, flags);

    /// <summary>
    /// The length in bytes of the file at path.
    /// </summary>
    long FileSize(FilePath path)
    {
        using (FileHandle file = OpenFile(path, FileFlags.Read))
        {
            return file.GetLength();
        }
    }
}
