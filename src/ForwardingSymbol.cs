internal sealed partial class ForwardingSymbol : CallableSymbol
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Inner;
    public readonly ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference TypeMap;
    public override int NodeKind => 2;

    /// <summary>
    /// IsDefinite and Arity are read from the inner callable, so a forwarding symbol reports the
    /// same values as its target.
    /// </summary>
    public override bool IsDefinite => Inner.Target.IsDefinite;

    /// <summary>
    /// Category is always Forwarded, whatever the inner callable's category is.
    /// </summary>
    public override LiteralKind Category => LiteralKind.Forwarded;

    public override int Arity => Inner.Target.Arity;

    public ForwardingSymbol()
    {
        Inner = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
        // TypeMap draws its entries through a selector built on FilterQueries.EnumerateItems.
        TypeMap = new ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.PresentChildReference(this, new ReferenceSelector<LookupResult, DeclarationBase>(FilterQueries.EnumerateItems));
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    /// <summary>
    /// TypeMap is at index 0 and Inner at index 1, but CollectChildren adds only Inner.
    /// </summary>
    public override Child GetChild(int index)
    {
        return index switch
        {
            0 => TypeMap,
            1 => Inner,
            _ => null,
        };
    }

    public override void CollectChildren(ChildCollector collector)
    {
        collector.Add(Inner);
    }
}
