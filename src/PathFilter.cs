/// <summary>
/// Decides whether a path found in a folder walk is taken; isFile says whether it is a file
/// rather than a directory.
/// </summary>
internal delegate bool PathFilter(FilePath path, bool isFile);
