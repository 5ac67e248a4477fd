internal sealed partial class ExpressionRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new ExpressionRules();

    private ExpressionRules()
    {
    }

    public void Analyze(CoreTypeRegistry a, DiagnosticCollector b)
    {
        ExpressionCheck x = new ExpressionCheck();
        x.Reporter = b;
        // The same ExpressionCheck instance handles both callables and statements, so it must not
        // keep state between visits.
        ObjectTreeUtil.Traverse<CallableSymbol>(a, false, x.CheckExpression);
        ObjectTreeUtil.Traverse<Statement2>(a, false, x.CheckExpression);
    }

    private sealed partial class ExpressionCheck
    {
        public DiagnosticCollector Reporter;

        public ExpressionCheck()
        {
        }
    }
}
