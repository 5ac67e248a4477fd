
internal sealed class PropertyAccessor : CallableSymbol
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Value;
    public readonly ReferenceNode.EnumReference<ml> AccessorKind;

    public override int ChildCount
    {
        get { return 2; }
    }

    public override bool IsDefinite
    {
        // Value is nullable, yet this dereferences its target, so a missing value throws here.
        get { return Value.Target.IsDefinite; }
    }

    public bool IsSetterOrInit
    {
        get
        {
            var kind = AccessorKind.StoredValue;
            // Init is grouped with Set so both report as write accessors.
            return kind == ml.Set || kind == ml.Init;
        }
    }

    public override LiteralKind Category
    {
        get
        {
            switch (AccessorKind.StoredValue)
            {
                case ml.Get:
                case ml.ExpressionGet:
                case ml.RefGet:
                case ml.ReadonlyGet:
                case ml.Add:
                case ml.Remove:
                    return LiteralKind.Read;
                case ml.Set:
                case ml.Init:
                    return LiteralKind.Write;
            }

            // Any accessor kind not listed above throws instead of falling back to a default
            // category.
            throw ContextErrors.htj(AccessorKind.StoredValue);
        }
    }

    public override int Arity
    {
        get
        {
            var arity = 0;
            var kind = AccessorKind.StoredValue;
            // Add, Remove, Set and Init take one implicit value parameter on top of the inner
            // callable's arity; for example, a Set over a callable of arity 1 gives 2.
            if (kind == ml.Add || kind == ml.Remove || kind == ml.Set || kind == ml.Init)
            {
                arity++;
            }

            arity += Value.Target.Arity;
            return arity;
        }
    }

    public PropertyAccessor()
    {
        AccessorKind = new ReferenceNode.EnumReference<ml>(this);
        Value = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
    }

    public override void Accept(INodeVisitor2 visitor, object state = null)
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
        collector.iwj(Value);
    }

    public override Expression2 GetFallback()
    {
        nn kind;
        // Only expression-bodied getters supply a fallback; every other kind returns null.
        if (AccessorKind.StoredValue == ml.ExpressionGet)
        {
            kind = default(nn);
        }
        else
        {
            return null;
        }

        Expression2 fallback;
        if ((fallback = Value.Target.GetFallback()) == null)
        {
            return null;
        }

        return new IndexedExpression(fallback, kind);
    }
}
