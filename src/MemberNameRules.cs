// Types conflicting name.
internal sealed class MemberNameRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new MemberNameRules();

    private MemberNameRules()
    {
    }

    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
        ObjectTreeUtil.Traverse<Symbol>(context, false, symbol =>
        {
            // Contained symbols are skipped.
            if (symbol.IsContained)
                return;

            // Any symbol whose HasTypeName is set is reported as an error, except ValueNode2
            // symbols, which are exempt.
            if (symbol.HasTypeName && !(symbol is ValueNode2))
                result.Report(symbol, true, DiagnosticSeverity.Error, "Member name and type name must not be identical!");
        });
    }
}
