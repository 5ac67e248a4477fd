/// <summary>
/// Models a call: a target expression followed by a parenthesized, comma-separated argument list.
/// Resolution happens inside IsPure, which stores the chosen callee in the node field that Node
/// returns. While node is still null, ComputeResultType returns null. When the target resolves to
/// an OverloadSet, SymbolLookup.SelectBestOverload picks a member; if none fits, the search moves
/// to the base class's overload set of the same name. A target that resolves directly to a
/// CallableSymbol is used as the callee.
/// </summary>
internal sealed class InvocationExpression : Expression, IRuleSource, IExpressionFlags, IConverter<Expression, RuleFlags>
{
    private readonly IIndexedList<Argument> arguments;
    private readonly Expression target;
    Expression IRuleSource.Rule => target;

    [ExpressionAttribute]
    private SymbolNode node;

    [Indexed]
    public IReadOnlyList<Argument> Arguments
    {
        get
        {
            return arguments;
        }
    }

    public Expression Target
    {
        get
        {
            return target;
        }
    }

    public override int Precedence
    {
        get
        {
            return 14;
        }
    }

    public override SymbolNode Node
    {
        get
        {
            return node;
        }
    }

    public InvocationExpression(Expression invocationTarget, ISequence<Argument> invocationArguments)
    {
        target = SymbolFinder<Expression>.SubstituteIn(invocationTarget, this);
        arguments = SymbolFinder<Argument>.SubstituteAll(invocationArguments, this);
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        return new InvocationExpression(target, arguments);
    }

    public RuleFlags GetFlags(Expression child)
    {
        if (child == target)
        {
            return RuleFlags.InvocationTarget;
        }

        return RuleFlags.None;
    }

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        // Arguments are reported as an indexed list between AtMember and EndItems, and then the
        // target is reported under the name "Expression".
        errors.AtMember("Arguments", null);
        for (int i = 0; i < arguments.Length; i++)
        {
            errors.AtItem(i, arguments.GetAt(i));
        }

        errors.EndItems();

        errors.AtMember("Expression", target);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        target.WriteOperand(writer, settings, Precedence);
        writer.OpenParen();
        // A comma and a space go before every argument except the first, giving f(a, b).
        for (int i = 0; i < arguments.Length; i++)
        {
            if (i > 0)
            {
                writer.Comma(true)
                    .Space(true);
            }

            arguments.GetAt(i).Emit(writer, settings);
        }

        writer.Close();
    }

    protected override TypeSymbol ComputeResultType()
    {
        // The call's type is the key of the resolved callee, when that callee is an IKeyedSource.
        IKeyedSource klass = Node as IKeyedSource;
        if (klass != null)
        {
            return klass.Key;
        }
        else
        {
            return null;
        }
    }

    protected override bool IsPure()
    {
        // Child purity is computed first, but it is returned only when a callee is found; a found
        // callee with impure children still sets node and returns false.
        bool result = ChildrenCheck<Argument>.AllPure(arguments);
        result &= ExpressionHelper.AllPure(target);

        OverloadSet oExpressionTypeResolved = target.Node as OverloadSet;
        if (oExpressionTypeResolved != null)
        {
            do
            {
                int index = SymbolLookup.SelectBestOverload(oExpressionTypeResolved, Arguments);
                if (index >= 0)
                {
                    node = oExpressionTypeResolved.Members.GetAt(index);
                    return result;
                }

                ClassSymbol oExpressionType = oExpressionTypeResolved.AsAlias as ClassSymbol;
                // The climb continues only while the set's AsAlias is a ClassSymbol that has a
                // BaseClass. The base class's overload with the same OverloadName is then looked
                // up, and a missing one ends the loop.
                if (oExpressionType == null || (oExpressionType = oExpressionType.BaseClass) == null)
                {
                    break;
                }

                oExpressionTypeResolved = oExpressionType.Overloads.GetValueOrDefault(oExpressionTypeResolved.OverloadName, null);
            }
            while (oExpressionTypeResolved != null);
        }

        if (target.Node is CallableSymbol)
        {
            node = target.Node;
            return result;
        }

        // No callee was found, so the result is false even if every child was pure.
        return false;
    }
}
