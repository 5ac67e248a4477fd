internal sealed partial class ExpressionRules
{
    private sealed partial class ExpressionCheck
    {
        /// <summary>
        /// An assignment stands only as a statement of its own, never inside another expression.
        /// </summary>
        internal void CheckExpression(CallableSymbol expression)
        {
            if (expression is MaxSizeExpression && expression.Parent is CallableSymbol)
                Reporter.Report(expression, true, DiagnosticSeverity.Error, "Assignments must not be nested in other expressions!");
        }

        /// <summary>
        /// An expression statement must do something: call, assign, create or apply a unary operator.
        /// </summary>
        internal void CheckExpression(Statement2 statement)
        {
            ReferenceNode2 expressionStatement = statement as ReferenceNode2;
            if (expressionStatement == null)
                return;
            CallableSymbol expression = expressionStatement.TargetRef.Target;
            if (expression == null || expression is MemberGroup2 || expression is MaxSizeExpression || expression is OverloadSet3 || expression is CompositeExpression || expression is PropertyAccessor)
                return;
            Reporter.Report(statement, true, DiagnosticSeverity.Error, "Expression statement has no effect!");
        }
    }
}
