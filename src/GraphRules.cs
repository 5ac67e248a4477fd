/// <summary>The rules on the dependency graph of a workspace.</summary>
internal static class GraphRules
{
    /// <summary>Reports a workspace that lists its own project ID among the projects it depends on.</summary>
    public static readonly Checker<Workspace> SelfDependency = new SelfDependencyRule();

    private sealed class SelfDependencyRule : Checker<Workspace>
    {
        public void Analyze(Workspace workspace, DiagnosticCollector result)
        {
            if (workspace.ProjectId.IsDefault)
                return;
            foreach (ProjectId key in workspace.ProjectKeys)
            {
                if (key.Equals(workspace.ProjectId.Target))
                    result.CreateInspectionError(workspace, false, DiagnosticSeverity.Error, "Project depends on itself: " + key);
            }
        }
    }
}
