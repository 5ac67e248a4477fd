/// <summary>
/// Statement node holding a nullable condition, then and else references to callables, a list of
/// candidate callables and a guard parameter reference. GetChild exposes them at fixed indices 0 to
/// 4, and Accept runs the base visit before the visitor's own Visit for this node.
/// </summary>
internal sealed class BranchNode : Statement2
{
    public readonly ReferenceNode.SingleReference<Statement2>.NullableSingleReference Condition;
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Then;
    public readonly ItemList<CallableSymbol>.ChildListSlot Candidates;
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Else;
    public readonly ReferenceNode.SingleReference<ParameterDeclaration>.NonCreatingSingleReference Guard;

    public override int NodeKind => 5;

    public BranchNode()
    {
        Then = new ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference(this);
        Candidates = new ItemList<CallableSymbol>.ChildListSlot(this);
        Else = new ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference(this);
        Guard = new ReferenceNode.SingleReference<ParameterDeclaration>.NonCreatingSingleReference(this);
        Condition = new ReferenceNode.SingleReference<Statement2>.NullableSingleReference(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    /// <summary>
    /// The index order differs from the constructor's field order: Condition comes first and Guard
    /// last, and any index above 4 yields null.
    /// </summary>
    public override Child GetChild(int index)
    {
        return index switch
        {
            0 => Condition,
            1 => Then,
            2 => Candidates,
            3 => Else,
            4 => Guard,
            _ => null,
        };
    }

    /// <summary>
    /// Adds four of the five slots in GetChild order; Guard, at index 4, is not passed to the
    /// collector.
    /// </summary>
    public override void CollectChildren(ChildCollector collector)
    {
        collector.Add(Condition);
        collector.Add(Then);
        collector.Add(Candidates);
        collector.Add(Else);
    }
}
