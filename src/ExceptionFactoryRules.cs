/*
 * Reports, as a suggestion, methods whose Scope4 declaration derives from the exception type,
 * unless their first parameter is a string named "source". Analyze builds one check object holding
 * the collector and runs two traversals. One passes every ClassSymbol3 and the other every
 * MemberGroup2 to the matching CheckFactoryMethod overload.
 */
using System;

// Types exception-factory methods.
internal sealed partial class ExceptionFactoryRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new ExceptionFactoryRules();

    private ExceptionFactoryRules()
    {
    }

    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
        ExceptionFactoryCheck check = new ExceptionFactoryCheck();
        // The collector must be set before the traversals, because every report goes through
        // Reporter.
        check.Reporter = result;
        ObjectTreeUtil.Traverse<ClassSymbol3>(context, false, check.CheckFactoryMethod);
        ObjectTreeUtil.Traverse<MemberGroup2>(context, false, check.CheckFactoryMethod);
    }

    private sealed partial class ExceptionFactoryCheck
    {
        public DiagnosticCollector Reporter;

        public ExceptionFactoryCheck()
        {
        }

        internal void CheckFactoryMethod(ClassSymbol3 method)
        {
            // Contained methods are skipped.
            if (method.IsContained)
                return;

            // Methods with an empty Scope4, or whose Scope4 has no declaration, end the check
            // silently.
            if (method.Scope4.IsEmpty)
                return;

            DeclarationBase declaration;
            if ((declaration = method.Scope4.Value.Declaration) == null)
                return;

            // Not exception class.
            if (!declaration.IsDerivedFrom(WellKnownNames.ExceptionType))
                return;

            // Allow a leading string parameter named source.
            if (method.MemberSet.Count > 0)
            {
                ParameterDeclaration first = method.MemberSet[0];
                // The exemption needs both a present string type and a present name equal to
                // "source". A method with no parameters is always reported.
                if (first.Type.HasValue && first.Type.Value.MatchesType(WellKnownNames.StringName) &&
                    first.Name.HasValue && first.Name.ValueEquals("source"))
                    return;
            }

            // Invalid exception factory method.
            Reporter.Report(method, true, DiagnosticSeverity.Suggestion, "Invalid exception factory method!");
        }
    }
}
