internal sealed partial class GroupNode2 : DeferredMember
{
    /// <summary>
    /// A callable in Candidates counts as IsMember on CallableSymbol, and one held by Items counts
    /// as IsNested.
    /// </summary>
    public readonly ItemList<CallableSymbol>.ChildListSlot Candidates;
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Items;

    public override int NodeKind => 2;

    public GroupNode2()
    {
        Candidates = new ItemList<CallableSymbol>.ChildListSlot(this);
        Items = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
    }

    /// <summary>
    /// Calls only the visitor's Visit for this node, without the base Accept.
    /// </summary>
    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        return index switch
        {
            0 => Candidates,
            1 => Items,
            _ => null,
        };
    }
}
