internal sealed partial class Workspace
{
    /// <summary>
    /// The full path of a workspace path; null gives the workspace folder. Same as
    /// <see cref="GetFullPath"/>, under the name the generators use.
    /// </summary>
    internal FilePath Load(FilePath path)
    {
        return GetFullPath(path);
    }
}
