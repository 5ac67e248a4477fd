// Types with nested expressions with overloaded side-effects.
internal sealed class SideEffectRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new SideEffectRules();

    private SideEffectRules()
    {
    }

    /// <summary>
    /// Each CallableSymbol is checked on its own.
    /// </summary>
    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
        // Expressions with multiple side effects.
        ObjectTreeUtil.Traverse<CallableSymbol>(context, false, expression =>
        {
            // Arity above 1 is reported as an error on that expression; arity 0 or 1 passes.
            if (expression.Arity > 1)
                result.Report(expression, true, DiagnosticSeverity.Error, "Expressions with more than one side effect must not be nested!");
        });
    }
}
