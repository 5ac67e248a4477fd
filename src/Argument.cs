/// <summary>
/// Wraps one call argument expression with a direction that Emit turns into a prefix before the
/// expression: zero writes "ref", a negative value writes "out", and a positive value writes
/// nothing. The constructor adopts the expression through SymbolFinder.SubstituteIn. GetFlags tags
/// that expression as RuleFlags.Argument, which is what the child's Role reports. Validation
/// reports the expression under the member name "Expression", and purity depends only on it.
/// </summary>
internal sealed class Argument : SymbolNode, IIndexed, IRuleSource, IExpressionFlags, IConverter<Expression, RuleFlags>
{
    private readonly Expression expression;
    Expression IRuleSource.Rule => expression;

    private int direction;
    /// <summary>
    /// The IIndexed index is the direction itself, so setting it through the interface also goes
    /// through the Direction setter.
    /// </summary>
    int IIndexed.Index { get => Direction; set => Direction = value; }

    public Expression Expression
    {
        get
        {
            return expression;
        }
    }

    public int Direction
    {
        get
        {
            return direction;
        }

        set
        {
            // The constructor, Clone and IIndexed.Index all pass through MathUtil.Sign before
            // storing, and Emit only tests for zero, below zero or above zero.
            direction = MathUtil.Sign(value);
        }
    }

    public Argument(Expression value, int valueDirection = 1)
    {
        expression = SymbolFinder<Expression>.SubstituteIn(value, this);
        direction = MathUtil.Sign(valueDirection);
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        return new Argument(expression, direction);
    }

    public RuleFlags GetFlags(Expression child)
    {
        if (child == expression)
        {
            return RuleFlags.Argument;
        }

        return RuleFlags.None;
    }

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.AtMember("Expression", expression);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        if (direction == 0)
        {
            writer.Write("ref", false)
                .Space(true);
        }
        else if (direction < 0)
        {
            writer.Write("out", false)
                .Space(true);
        }

        expression.Emit(writer, settings);
    }

    protected override bool IsPure()
    {
        return ExpressionHelper.AllPure(expression);
    }
}
