/// <summary>
/// Represents a cast of an operand to a target type, written as "(Type) operand". The result type
/// is the target type itself. IKeyedSource.Key exposes the same type, so Expression.ResolveType
/// returns it for this node. The two GetFlags overloads tag the operand as CastOperand and the type
/// as CastType. Precedence 13 sits just below the primary forms at 14, so Emit wraps an operand
/// such as a + b as (T)(a + b), while a member access or call operand is written bare.
/// </summary>
internal sealed class CastExpression : Expression, IKeyedSource, Describable, IConverter<TypeSymbol, TypeUsageFlags>, IRuleSource, IExpressionFlags, IConverter<Expression, RuleFlags>
{
    private readonly Expression expression;
    Expression IRuleSource.Rule => expression;
    private readonly TypeSymbol type;
    TypeSymbol IKeyedSource.Key => type;

    public Expression Expression2
    {
        get
        {
            return expression;
        }
    }

    public override int Precedence
    {
        get
        {
            return 13;
        }
    }

    public TypeSymbol Type
    {
        get
        {
            return type;
        }
    }

    public CastExpression(Expression operand, TypeSymbol targetType)
    {
        expression = SymbolFinder<Expression>.SubstituteIn(operand, this);
        type = SymbolFinder<TypeSymbol>.SubstituteIn(targetType, this);
        // Both arguments must be non-null, because their Span is read to build this node's span.
        base.SetSpan(operand.Span.Union(targetType.Span));
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        return new CastExpression(expression, type);
    }

    public RuleFlags GetFlags(Expression child)
    {
        if (child == expression)
        {
            return RuleFlags.CastOperand;
        }

        return RuleFlags.None;
    }

    public TypeUsageFlags GetFlags(TypeSymbol child)
    {
        if (child == type)
        {
            return TypeUsageFlags.CastType;
        }

        return TypeUsageFlags.None;
    }

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.AtMember("Type", type);
        errors.AtMember("Expression", expression);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.OpenParen();
        type.Emit(writer, settings);
        // Close ends the parenthesis opened for the type, and a space separates the type from the
        // operand.
        writer.Close()
            .Space(true);

        expression.WriteOperand(writer, settings, Precedence);
    }

    protected override TypeSymbol ComputeResultType()
    {
        return type;
    }

    protected override bool IsPure()
    {
        // Purity requires both the target type and the operand to be pure.
        return ExpressionHelper.AllPure(type, expression, null);
    }
}
