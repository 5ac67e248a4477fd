using System;

// Types exception-factory methods.
internal sealed partial class ExceptionFactoryRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new ExceptionFactoryRules();

    private ExceptionFactoryRules()
    {
    }

    public void Analyze(CoreTypeRegistry a, DiagnosticCollector b)
    {
        ExceptionFactoryCheck x = new ExceptionFactoryCheck();
        x.Reporter = b;
        ObjectTreeUtil.Traverse<ClassSymbol3>(a, false, x.CheckFactoryMethod);
        ObjectTreeUtil.Traverse<MemberGroup2>(a, false, x.CheckFactoryMethod);
    }

    private sealed partial class ExceptionFactoryCheck
    {
        public DiagnosticCollector Reporter;

        public ExceptionFactoryCheck()
        {
        }

        internal void CheckFactoryMethod(ClassSymbol3 x)
        {
            // Contained methods are skipped, as are methods with no resolvable declaration in
            // Scope4.
            if (x.IsContained)
                return;

            if (x.Scope4.IsEmpty)
                return;

            DeclarationBase c;
            if ((c = x.Scope4.Value.Declaration) == null)
                return;

            // Not exception class.
            if (!c.IsDerivedFrom(WellKnownNames.ExceptionType))
                return;

            // Allow a leading string parameter named source.
            if (x.MemberSet.Count > 0)
            {
                ParameterDeclaration y = x.MemberSet[0];
                ParameterDeclaration va = y;
                if (y.Type.HasValue && va.Type.Value.MatchesType(WellKnownNames.StringName) &&
                    va.Name.HasValue && va.Name.ValueEquals("source"))
                    return;
            }

            // Invalid exception factory method.
            Reporter.Report(x, true, DiagnosticSeverity.Suggestion, "Invalid exception factory method!");
        }
    }
}
