/// <summary>
/// Identifies the file a log target writes to, so two targets on one file can be told apart.
/// </summary>
internal interface FileKey
{
    bool IsSameFile(FileKey key);
}
