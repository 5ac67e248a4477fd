using System.Linq;

internal sealed partial class Workspace
{
    /// <summary>
    /// Makes a path absolute: a relative path is taken from the workspace base path, which the
    /// project file resolves (else it is taken from the folder of the workspace file); null gives
    /// the base path.
    /// </summary>
    public FilePath GetFullPath(FilePath path)
    {
        FilePath root = null;
        if (ProjectFileOrNull != null)
            root = ProjectFileOrNull.ResolvePath(BasePath.RawValue);
        else
        {
            if (FilePath.IsNotDefault)
                root = FilePath.Target.GetParent();
            if (BasePath.IsNotDefault)
                root = BasePath.Target.IsAbsolute ? BasePath.Target : global::FilePath.Combine(root, BasePath.Target);
        }
        if (path == null)
            return root;
        return path.IsAbsolute ? path : global::FilePath.Combine(root, path);
    }

    /// <summary>
    /// Finishes a workspace read from a file: drops what was cached while reading and brings the
    /// model into canonical form.
    /// </summary>
    internal void CompleteLoad()
    {
        Invalidate();
        Normalize();
    }

    /// <summary>
    /// Drops the cached item lists of every project, so that generation sees the current model.
    /// </summary>
    internal void ResetProjectCaches()
    {
        foreach (Project project in Projects.ToArray())
            project.ResetCache();
    }
}

internal sealed partial class Workspace
{
    /// <summary>
    /// Readies the workspace for a new translator session: drops what earlier runs cached.
    /// </summary>
    internal void PrepareSession()
    {
        ResetProjectCaches();
    }
}
