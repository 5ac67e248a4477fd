using System.Collections.Generic;

internal sealed partial class ProjectFile
{
    /// <summary>
    /// The workspaces of this project file; same as <see cref="Projects"/>.
    /// </summary>
    public IEnumerable<Workspace> Workspaces => Projects;

    /// <summary>
    /// The exclude rules that apply to every workspace.
    /// </summary>
    internal ItemList<FilterRule>.ChildListSlot icp => ExcludeFilters;

    /// <summary>
    /// The naming word lists.
    /// </summary>
    internal ItemList<WordListEntry>.ChildListSlot ico => WordLists;

    /// <summary>
    /// True when the ignore rules suppress <paramref name="diagnostic"/>.
    /// </summary>
    internal bool icv(Diagnostic diagnostic)
    {
        return IsIgnored(diagnostic);
    }

    /// <summary>
    /// Same as <see cref="ResolvePath"/>.
    /// </summary>
    internal FilePath icv(FilePath path)
    {
        return ResolvePath(path);
    }
}
