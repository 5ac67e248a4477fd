/*
 * Warns when looking up a type reference's qualifier finds a different declaration from the one
 * the reference resolved to. References where either side is the disposable type are exempt.
 */
using System.Linq;

// Types with invalid qualified type.
internal sealed class QualifiedNameRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new QualifiedNameRules();

    private QualifiedNameRules()
    {
    }

    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
        ObjectTreeUtil.Traverse<TypeReference>(context, false, reference =>
        {
            // Invalid qualified type.
            Context qualifiedName = reference.Reference.Value;
            // Root names and single-segment names have no qualifier to check.
            if (qualifiedName.IsRoot || qualifiedName.Depth == 1)
                return;

            // Only the first member found through the qualifier counts. Finding none skips the
            // reference.
            DeclarationBase found; if ((found = FilterQueries.EnumerateMembers(reference, qualifiedName.Qualifier).FirstOrDefault()) == null || found.FullName == WellKnownNames.DisposableName)
                return;

            DeclarationBase declaration = reference.Declaration;
            if (declaration != null && found == declaration)
                return;

            if (declaration != null && declaration.FullName == WellKnownNames.DisposableName)
                return;

            // An unresolved reference is still reported, with "null" shown as its declaration
            // name.
            result.Report(reference, true, DiagnosticSeverity.Warning, "Qualified named type is invalid: '{0}' != '{1}'", found.FullName, declaration == null ? "null" : (string)declaration.FullName);
        });
    }
}
