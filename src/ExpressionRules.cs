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
        ObjectFactory2.Traverse<CallableSymbol>(a, false, x.CheckExpression);
        ObjectFactory2.Traverse<Statement2>(a, false, x.CheckExpression);
    }

    private sealed partial class ExpressionCheck
    {
        public DiagnosticCollector Reporter;

        public ExpressionCheck()
        {
        }
    }
}
