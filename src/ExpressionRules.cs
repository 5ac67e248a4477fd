internal sealed partial class ExpressionRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new ExpressionRules();

    private ExpressionRules()
    {
    }

    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
        // One ExpressionCheck serves both traversals. Reporter is set first because the
        // CheckExpression overloads report through it.
        ExpressionCheck check = new ExpressionCheck();
        check.Reporter = result;
        // CallableSymbol nodes are visited first, then Statement2 nodes, each routed to the
        // CheckExpression overload for its type.
        ObjectTreeUtil.Traverse<CallableSymbol>(context, false, check.CheckExpression);
        ObjectTreeUtil.Traverse<Statement2>(context, false, check.CheckExpression);
    }

    private sealed partial class ExpressionCheck
    {
        public DiagnosticCollector Reporter;

        public ExpressionCheck()
        {
        }
    }
}
