internal sealed partial class AttributeTargetCheck
{
    private sealed partial class AttributeTargetVisitor
    {
        /// <summary>
        /// Bitwise operators may only combine enum values whose type carries the [Flags] attribute.
        /// </summary>
        internal void CheckAttributeTarget(BinaryExpression2 expression)
        {
            BinaryOperator op = expression.Operator.StoredValue;
            if (op != BinaryOperator.BitwiseAnd && op != BinaryOperator.BitwiseOr && op != BinaryOperator.ExclusiveOr)
                return;
            CallableSymbol left = expression.Left.Target;
            if (left == null || !left.ReturnType.IsKind(SymbolKind.Enum))
                return;
            DeclarationBase type = left.ReturnType.Definition;
            if (type != null && !AnnotationExtensions.HasAnnotation(type, WellKnownNames.FlagsName))
                Reporter.Report(expression, true, DiagnosticSeverity.Error, "Bitwise operation on enum type without [Flags] attribute!");
        }
    }
}
