/// <summary>
/// A ternary expression. Both branches are written at precedence 2 and the condition at precedence 3,
/// so a branch below 2 or a condition below 3 is wrapped in parentheses.
/// </summary>
internal sealed class ConditionalExpression : Expression, IExpressionFlags, IConverter<Expression, RuleFlags>
{
    private readonly Expression condition;
    private readonly Expression valueFalse;
    private readonly Expression valueTrue;

    [Indexed]
    public Expression Condition
    {
        get
        {
            return condition;
        }
    }

    [Indexed]
    public Expression ValueFalse
    {
        get
        {
            return valueFalse;
        }
    }

    [Indexed]
    public Expression ValueTrue
    {
        get
        {
            return valueTrue;
        }
    }

    public override int Precedence
    {
        get
        {
            return 2;
        }
    }

    public ConditionalExpression(Expression test, Expression whenTrue, Expression whenFalse)
    {
        // Children are taken in condition, true, false order, and Clone passes them in that same
        // order, which differs from the order in which the fields and properties are declared.
        condition = SymbolFinder<Expression>.SubstituteIn(test, this);
        valueTrue = SymbolFinder<Expression>.SubstituteIn(whenTrue, this);
        valueFalse = SymbolFinder<Expression>.SubstituteIn(whenFalse, this);
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        return new ConditionalExpression(condition, valueTrue, valueFalse);
    }

    public RuleFlags GetFlags(Expression child)
    {
        if (child == condition)
        {
            return RuleFlags.ConditionalCondition;
        }

        if (child == valueFalse)
        {
            return RuleFlags.ConditionalFalse;
        }

        if (child == valueTrue)
        {
            return RuleFlags.ConditionalTrue;
        }

        return RuleFlags.None;
    }

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.AtMember("Condition", condition);
        errors.AtMember("ValueFalse", valueFalse);
        errors.AtMember("ValueTrue", valueTrue);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        // A nested ternary in either branch is written bare, because equal precedence does not
        // trigger parentheses. The condition is written one level higher, so a nested ternary there is wrapped.
        condition.WriteOperand(writer, settings, Precedence + 1);
        writer.Space(true)
            .Write("?", false)
            .Space(true);
        // An assignment branch has precedence 1, which is below 2, so it is wrapped, as in c ? (x
        // = 1) : y. A condition such as a || b has precedence 3, which is not above 3, so it stays
        // bare.
        valueTrue.WriteOperand(writer, settings, Precedence);

        writer.Space(true)
            .Write(":", false)
            .Space(true);
        valueFalse.WriteOperand(writer, settings, Precedence);
    }

    protected override TypeSymbol ComputeResultType()
    {
        // The true branch's type is chosen when it IsCompatibleWith the false branch's type;
        // otherwise the test is tried the other way. If neither holds, null is returned and
        // ResultType reports Void. Because only non-null results are cached, the check then reruns
        // on every ResultType read.
        TypeSymbol trueType = valueTrue.ResultType;
        TypeSymbol falseType = valueFalse.ResultType;
        if (trueType.IsCompatibleWith(falseType))
        {
            return trueType;
        }

        if (falseType.IsCompatibleWith(trueType))
        {
            return falseType;
        }

        return null;
    }

    protected override bool IsPure()
    {
        // The whole expression is pure only when the condition and both branches are pure.
        return ExpressionHelper.AllPure(condition, valueTrue, valueFalse);
    }
}
