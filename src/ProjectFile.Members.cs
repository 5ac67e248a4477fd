using System.Collections.Generic;

internal sealed partial class ProjectFile
{
    /// <summary>
    /// The workspaces of this project file; same as <see cref="Projects"/>.
    /// </summary>
    public IEnumerable<Workspace> Workspaces => Projects;
}
