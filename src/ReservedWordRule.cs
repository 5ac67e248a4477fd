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

    public void Analyze(CoreTypeRegistry a, DiagnosticCollector b)
    {
        if (this.words.Count == 0)
            return;
        ObjectTreeUtil.Traverse<DeclarationBase>(a, false, x =>
        {
            if (!x.IsPartial)
                Check(b, x, x.Name.Target);
        });
        ObjectTreeUtil.Traverse<Symbol>(a, false, x =>
        {
            if (!x.IsContained)
                Check(b, x, x.Name.Target);
        });
    }

    private void Check(DiagnosticCollector b, ContextBase node, string name)
    {
        if (name != null && this.words.Contains(name))
            b.Report(node, true, DiagnosticSeverity.Error, "Name '{0}' is a reserved word!", name);
    }
}
