// Types conflicting name.
internal sealed class MemberNameRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new MemberNameRules();

    private MemberNameRules()
    {
    }

    public void Analyze(CoreTypeRegistry a, DiagnosticCollector b)
    {
        ObjectTreeUtil.Traverse<Symbol>(a, false, x =>
        {
            if (x.IsContained)
                return;

            // ValueNode2 symbols may share their type's name without a report.
            if (x.HasTypeName && !(x is ValueNode2))
                b.Report(x, true, DiagnosticSeverity.Error, "Member name and type name must not be identical!");
        });
    }
}
