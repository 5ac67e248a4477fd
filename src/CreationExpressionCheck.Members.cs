internal sealed partial class CreationExpressionCheck
{
    /// <summary>
    /// A created value that is not a class instance must not be the qualifier of a member access.
    /// </summary>
    private static bool IsValidCreationContext(OverloadSet3 creation)
    {
        return !creation.IsLocalOf || creation.ReturnType.SatisfiesConstraint(SymbolKind.Class);
    }

    private sealed partial class CreationExpressionVisitor
    {
        internal void CheckCreation(CompositeExpression creation)
        {
            if (!IsResultUsed(creation))
                Reporter.Report(creation, true, DiagnosticSeverity.Warning, "Result of new() must be stored in a variable!");
        }
    }
}
