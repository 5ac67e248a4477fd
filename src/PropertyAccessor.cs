
internal sealed partial class PropertyAccessor : CallableSymbol
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Value;
    public readonly ReferenceNode.EnumReference<UnaryOperator> AccessorKind;

    public override int ChildCount
    {
        get { return 2; }
    }

    public override bool IsDefinite
    {
        // Passes straight through to the inner callable, so Value must have a target before this
        // is read.
        get { return Value.Target.IsDefinite; }
    }

    public bool IsSetterOrInit
    {
        get
        {
            // True exactly for the two accessor kinds that Category maps to Write, so the two
            // properties agree.
            var kind = AccessorKind.StoredValue;
            // Post-increment and post-decrement rank as primary expressions.
            return kind == UnaryOperator.PostIncrement || kind == UnaryOperator.PostDecrement;
        }
    }

    public override LiteralKind Category
    {
        get
        {
            // Six kinds map to Read and the two post forms map to Write. Any other stored operator
            // falls out of the switch and throws, so AccessorKind must hold one of these eight
            // values.
            switch (AccessorKind.StoredValue)
            {
                case UnaryOperator.Plus:
                case UnaryOperator.Negate:
                case UnaryOperator.Not:
                case UnaryOperator.Complement:
                case UnaryOperator.PreIncrement:
                case UnaryOperator.PreDecrement:
                    return LiteralKind.Read;
                case UnaryOperator.PostIncrement:
                case UnaryOperator.PostDecrement:
                    return LiteralKind.Write;
            }

            throw ContextErrors.UnexpectedState(AccessorKind.StoredValue);
        }
    }

    public override int Arity
    {
        get
        {
            var arity = 0;
            var kind = AccessorKind.StoredValue;
            // Increments and decrements take one implicit value parameter on top of the inner
            // callable's arity; for example, a post-increment over a callable of arity 1 gives 2.
            if (kind == UnaryOperator.PreIncrement || kind == UnaryOperator.PreDecrement || kind == UnaryOperator.PostIncrement || kind == UnaryOperator.PostDecrement)
            {
                arity++;
            }

            // The inner arity comes from Value's target, which must be set. Example: a Not over an
            // arity-2 callable gives 2, since Not adds nothing.
            arity += Value.Target.Arity;
            return arity;
        }
    }

    public PropertyAccessor()
    {
        AccessorKind = new ReferenceNode.EnumReference<UnaryOperator>(this);
        Value = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
                return Value;
            case 1:
                return AccessorKind;
            default:
                return null;
        }
    }

    public override void CollectChildren(ChildCollector collector)
    {
        // Only Value is collected; AccessorKind is reachable through GetChild index 1 but is not
        // passed to the collector.
        collector.Collect(Value);
    }

    public override Expression2 GetFallback()
    {
        IndexKind kind;
        // Only negation supplies a fallback (a negated contract value); every other kind returns null.
        if (AccessorKind.StoredValue == UnaryOperator.Negate)
        {
            // The wrapper uses IndexKind's default value as its index kind.
            kind = default(IndexKind);
        }
        else
        {
            return null;
        }

        Expression2 fallback;
        // A null fallback from the inner callable ends the chain with null; otherwise the fallback
        // is wrapped with the chosen kind in an IndexedExpression.
        if ((fallback = Value.Target.GetFallback()) == null)
        {
            return null;
        }

        return new IndexedExpression(fallback, kind);
    }
}
