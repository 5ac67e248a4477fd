internal sealed partial class DelegateUsageCheck
{
    private sealed partial class DelegateUsageVisitor
    {
        /// <summary>
        /// Delegates are single targets in the generated code, so a compound assignment (+=, -=) to a
        /// delegate is an error; the plain assignment is the operator's default value.
        /// </summary>
        internal void CheckDelegateUsage(MaxSizeExpression assignment)
        {
            CallableSymbol target = assignment.Rank.Target;
            if (target == null || assignment.Sizes.ValueEquals(default))
                return;
            if (target.ReturnType.SatisfiesConstraint(SymbolKind.Delegate))
                Reporter.Report(assignment, true, DiagnosticSeverity.Error, "Delegates must not be combined!");
        }
    }
}
