using System.Collections.Generic;

/// <summary>
/// The reserved-word rule: a type or member name that is one of the project's reserved words
/// (matched with its exact casing) cannot be carried into the generated code.
/// </summary>
internal sealed class ReservedWordRule : Checker<CoreTypeRegistry>
{
    private readonly HashSet<string> words;

    public ReservedWordRule(IEnumerable<string> reservedWords)
    {
        this.words = new HashSet<string>(reservedWords);
    }

    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
        if (this.words.Count == 0)
            return;
        ObjectTreeUtil.Traverse<DeclarationBase>(context, false, node =>
        {
            if (!node.IsPartial)
                Check(result, node, node.Name.Target);
        });
        ObjectTreeUtil.Traverse<Symbol>(context, false, node =>
        {
            if (!node.IsContained)
                Check(result, node, node.Name.Target);
        });
    }

    private void Check(DiagnosticCollector result, ContextBase node, string name)
    {
        if (name != null && this.words.Contains(name))
            result.Report(node, true, DiagnosticSeverity.Error, "Name '{0}' is a reserved word!", name);
    }
}
