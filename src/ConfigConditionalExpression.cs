/// <summary>
/// Represents a ternary choice. The condition is evaluated as a boolean, and only the selected
/// branch is then evaluated, directly into the caller's target. The result type is the wider branch
/// type when one branch type is a subtype of the other or one branch is a null literal; otherwise
/// it is the general object type.
/// </summary>
internal sealed class ConfigConditionalExpression : ConfigExpression
{
    private readonly ConfigExpression condition;
    private readonly ConfigExpression whenFalse;
    private readonly ConfigExpression whenTrue;
    public override bool IsConstant => this.condition.IsConstant && this.whenFalse.IsConstant && this.whenTrue.IsConstant;

    /// <summary>
    /// This is the lowest precedence here, so WriteTo parenthesizes a conditional written inside
    /// any binary operator.
    /// </summary>
    public override int Precedence => 1;

    public override void CollectNodes(Point point, IMatchTest<ConfigNode> nodes)
    {
        base.CollectNodes(point, nodes);
        this.condition.CollectNodes(point, nodes);
        this.whenTrue.CollectNodes(point, nodes);
        this.whenFalse.CollectNodes(point, nodes);
    }
    public override void Validate(ErrorCollector errors)
    {
        this.condition.Validate(errors);
        this.whenTrue.Validate(errors);
        this.whenFalse.Validate(errors);
    }
    protected override ConfigType ComputeResultType
    {
        get
        {
            ConfigType trueType = this.whenTrue.ResultType;
            ConfigType falseType = this.whenFalse.ResultType;
            if (this.condition.ResultType.IsReadOnly || trueType.IsReadOnly || falseType.IsReadOnly)
            {
                return ConfigType.UnknownType;
            }
            // A null-literal branch defers to the other branch's type, so cond ? x : null takes
            // x's type. When each branch type is a subtype of the other, the true branch's type is
            // taken first.
            if (this.whenFalse.IsNullLiteral || falseType.IsSameOrSubtype(trueType))
            {
                return trueType;
            }
            if (this.whenTrue.IsNullLiteral || trueType.IsSameOrSubtype(falseType))
            {
                return falseType;
            }
            // Unrelated branch types fall back to the common object type.
            return ClassType.ObjectType;
        }
    }
    protected override ConfigValue EvaluateCore(IStringNode scope, ConfigValue target)
    {
        // The condition gets a new value of its own. The chosen branch receives the caller's
        // target, and the other branch never runs.
        if (this.condition.Evaluate(scope, null).AsBool)
        {
            return this.whenTrue.Evaluate(scope, target);
        }
        return this.whenFalse.Evaluate(scope, target);
    }

    protected override void CollectFunctionCalls(IStringNode scope, IIndexedList<VariableDeclaration> calls)
    {
        this.condition.CollectCalls(scope, calls);
        this.whenTrue.CollectCalls(scope, calls);
        this.whenFalse.CollectCalls(scope, calls);
    }
    protected override bool Resolve() => ExpressionHelper.Resolve(this.condition, this.whenTrue, this.whenFalse);
    protected override void WriteSourceCore(CodeWriter writer, ScopedSettings settings)
    {
        writer.Write(this.condition, settings);
        writer.Space(true).Write("?").Space(true);
        writer.Write(this.whenTrue, settings);
        writer.Space(true).Colon().Space(true);
        writer.Write(this.whenFalse, settings);
    }
    internal ConfigConditionalExpression(ConfigExpression condition, ConfigExpression whenTrue, ConfigExpression whenFalse)
    {
        this.condition = condition;
        this.whenTrue = whenTrue;
        this.whenFalse = whenFalse;
    }
}
