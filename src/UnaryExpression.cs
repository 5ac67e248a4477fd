/// <summary>
/// Models a one-operand operator expression whose Priority value selects the operator token, its
/// prefix or postfix position, its precedence and its result type. The operand is passed through
/// SymbolFinder together with the new instance. Emit writes the operator before or after the
/// operand according to its kind. Resolution delegates entirely to ExpressionHelper. Clone builds a
/// new node over the same operand reference and kind.
/// </summary>
internal sealed class UnaryExpression : Expression, IRuleSource, IExpressionFlags, IConverter<Expression, RuleFlags>
{
    private readonly Expression operand;
    Expression IRuleSource.Rule => operand;
    private Priority operatorKind;

    public Expression Operand
    {
        get { return operand; }
    }

    public Priority Operator
    {
        get { return operatorKind; }
    }
    public override int Precedence
    {
        get
        {
            // Postfix increment and decrement get 14, the same value array creation uses; every
            // other kind, prefix increment included, gets 13.
            if (operatorKind != Priority.PostDecrement && operatorKind != Priority.PostIncrement)
                return 13;
            return 14;
        }
    }

    public UnaryExpression(Expression operandExpression, Priority kind)
    {
        operand = SymbolFinder<Expression>.SubstituteIn(operandExpression, this);
        operatorKind = kind;
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        return new UnaryExpression(operand, operatorKind);
    }

    public RuleFlags GetFlags(Expression expression)
    {
        if (expression == operand)
            return RuleFlags.UnaryOperand;
        return 0;
    }
    public override void ApplyRules(ErrorCollector collector)
    {
        base.ApplyRules(collector);
        collector.WriteProperty("Expression", operand);
    }
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        // Only prefix kinds write a token in this switch and only postfix kinds in the one below,
        // so each kind's operator appears on exactly one side; the operand is written with this
        // expression's precedence.
        switch (operatorKind)
        {
            case Priority.BitwiseNot:
                writer.Write("~", false);
                break;
            case Priority.Negate:
                writer.Write("-", false);
                break;
            case Priority.LogicalNot:
                writer.Write("!", false);
                break;
            case Priority.UnaryPlus:
                writer.Write("+", false);
                break;
            case Priority.PreDecrement:
                writer.Write("--", false);
                break;
            case Priority.PreIncrement:
                writer.Write("++", false);
                break;
        }
        operand.WriteOperand(writer, settings, Precedence);
        switch (operatorKind)
        {
            case Priority.PostDecrement:
                writer.Write("--", false);
                break;
            case Priority.PostIncrement:
                writer.Write("++", false);
                break;
        }
    }
    protected override TypeSymbol ComputeResultType()
    {
        // Bitwise not yields long only for an operand exactly of type long; anything else, such as
        // a byte operand, yields int. Logical not always yields bool, and the remaining kinds keep
        // the operand's type.
        if (operatorKind == Priority.BitwiseNot)
            return operand.ResultType.IsExactly(PredefinedType.Long) ? PredefinedType.Long : PredefinedType.Int;
        if (operatorKind == Priority.LogicalNot)
            return PredefinedType.Bool;
        return operand.ResultType;
    }

    protected override bool ResolveSelf()
    {
        return ExpressionHelper.ResolveAll(operand);
    }
}
