/// <summary>
/// Models an element access, target[index]. Emit writes the target at precedence 14, so a target
/// such as a + b becomes (a + b)[i], while the index is emitted straight into the brackets. The
/// result type is the element type when the target's ResultType is an ArrayType. For any other
/// target it is null, and ResultType falls back to Void. GetFlags tags the two children as
/// IndexIndex and IndexTarget.
/// </summary>
internal sealed class IndexExpression : Expression, IExpressionFlags, IConverter<Expression, RuleFlags>
{
    private readonly Expression index;
    private readonly Expression target;

    [Indexed]
    public Expression Index
    {
        get
        {
            return index;
        }
    }

    public override int Precedence
    {
        get
        {
            return 14;
        }
    }

    [Indexed]
    public Expression Target
    {
        get
        {
            return target;
        }
    }

    public IndexExpression(Expression indexedTarget, Expression indexValue)
    {
        target = SymbolFinder<Expression>.SubstituteIn(indexedTarget, this);
        index = SymbolFinder<Expression>.SubstituteIn(indexValue, this);
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        return new IndexExpression(target, index);
    }

    public RuleFlags GetFlags(Expression child)
    {
        if (child == index)
        {
            return RuleFlags.IndexIndex;
        }

        if (child == target)
        {
            return RuleFlags.IndexTarget;
        }

        return RuleFlags.None;
    }

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.AtMember("Index", index);
        errors.AtMember("Target", target);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        target.WriteOperand(writer, settings, Precedence);
        writer.OpenBracket();
        // WriteOperand is not needed here, because the brackets already delimit the index, so even
        // an assignment inside is written without extra parentheses.
        index.Emit(writer, settings);
        writer.Close();
    }

    protected override TypeSymbol ComputeResultType()
    {
        ArrayType type = target.ResultType as ArrayType;
        if (type != null)
        {
            return type.ElementType;
        }

        return null;
    }

    protected override bool IsPure()
    {
        return ExpressionHelper.AllPure(target, index, null);
    }
}
