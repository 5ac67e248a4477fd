/// <summary>The structural rules every node of a workspace model is checked with before the naming and code rules.</summary>
internal static class DefaultRules
{
    /// <summary>Reports a model object whose slots hold an invalid link or whose state is inconsistent.</summary>
    public static readonly Checker<ContextBase> Structure = new StructureRule();

    private sealed class StructureRule : Checker<ContextBase>
    {
        public void Analyze(ContextBase context, DiagnosticCollector result)
        {
            if (!(context is ObjectBase node))
                return;
            if (!node.IsValid())
                result.CreateInspectionError(node, true, DiagnosticSeverity.Error, "Invalid or missing value!");
            else if (!node.IsConsistent())
                result.CreateInspectionError(node, true, DiagnosticSeverity.Error, "Inconsistent object!");
        }
    }
}
