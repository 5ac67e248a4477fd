// Types with nested expressions with overloaded side-effects.
internal sealed class SideEffectRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new SideEffectRules();

    private SideEffectRules()
    {
    }

    public void Analyze(CoreTypeRegistry a, DiagnosticCollector b)
    {
        // Expressions with multiple side effects.
        ObjectTreeUtil.Traverse<CallableSymbol>(a, false, x =>
        {
            // An arity above 1 is taken to mean more than one side effect in a nested expression;
            // that is reported as an error.
            if (x.Arity > 1)
                b.Report(x, true, DiagnosticSeverity.Error, "Expressions with more than one side effect must not be nested!");
        });
    }
}
