using System.Linq;

// Types with invalid qualified type.
internal sealed class QualifiedNameRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new QualifiedNameRules();

    private QualifiedNameRules()
    {
    }

    public void Analyze(CoreTypeRegistry a, DiagnosticCollector b)
    {
        ObjectTreeUtil.Traverse<TypeReference>(a, false, x =>
        {
            // Invalid qualified type.
            Context c = x.Reference.Value;
            // Root contexts and contexts of depth 1 have no qualifier to check.
            if (c.IsRoot || c.Depth == 1)
                return;

            // The disposable name is exempt, both as the type found through the qualifier and as
            // the resolved declaration.
            DeclarationBase d; if ((d = FilterQueries.EnumerateMembers(x, c.Qualifier).FirstOrDefault()) == null || d.FullName == WellKnownNames.DisposableName)
                return;

            DeclarationBase e = x.Declaration;
            if (e != null && d == e)
                return;

            if (e != null && e.FullName == WellKnownNames.DisposableName)
                return;

            // A missing resolved declaration is reported with the text "null" on the right-hand
            // side.
            b.Report(x, true, DiagnosticSeverity.Warning, "Qualified named type is invalid: '{0}' != '{1}'", d.FullName, e == null ? "null" : (string)e.FullName);
        });
    }
}
