internal sealed partial class ExceptionFactoryRules
{
    private sealed partial class ExceptionFactoryCheck
    {
        /// <summary>
        /// The exception that a factory method returns is meant to be thrown where it is created.
        /// </summary>
        internal void CheckFactoryMethod(MemberGroup2 x)
        {
            ClassSymbol3 method = x.Scope5.Resolved as ClassSymbol3;
            if (method == null || method.Scope4.IsEmpty)
                return;

            DeclarationBase c;
            if ((c = method.Scope4.Value.Declaration) == null || !c.IsDerivedFrom(WellKnownNames.ExceptionType))
                return;

            if (!(x.Parent is lv))
                Reporter.Report(x, true, DiagnosticSeverity.Suggestion, "Result of exception factory method must be thrown!");
        }
    }
}
