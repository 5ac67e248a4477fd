internal sealed partial class ExceptionFactoryRules
{
    private sealed partial class ExceptionFactoryCheck
    {
        /// <summary>
        /// The exception that a factory method returns is meant to be thrown where it is created.
        /// </summary>
        internal void CheckFactoryMethod(MemberGroup2 call)
        {
            ClassSymbol3 method = call.Scope5.Resolved as ClassSymbol3;
            if (method == null || method.Scope4.IsEmpty)
                return;

            DeclarationBase declaration;
            if ((declaration = method.Scope4.Value.Declaration) == null || !declaration.IsDerivedFrom(WellKnownNames.ExceptionType))
                return;

            if (!(call.Parent is lv))
                Reporter.Report(call, true, DiagnosticSeverity.Suggestion, "Result of exception factory method must be thrown!");
        }
    }
}
