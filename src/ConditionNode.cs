/// <summary>
/// Statement node holding a nullable receiver callable, a nullable expression and a non-creating
/// alternative statement, exposed by index 0 to 2.
/// </summary>
internal sealed class ConditionNode : Statement2
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Receiver;
    public readonly ReferenceNode.SingleReference<Statement2>.NonCreatingSingleReference Alternative;
    public readonly ReferenceNode.SingleReference<Statement2>.NullableSingleReference Expression;
    public override int NodeKind => 3;
    public ConditionNode()
    {
        Receiver = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
        Alternative = new ReferenceNode.SingleReference<Statement2>.NonCreatingSingleReference(this);
        Expression = new ReferenceNode.SingleReference<Statement2>.NullableSingleReference(this);
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        return index switch
        {
            0 => Receiver,
            1 => Alternative,
            2 => Expression,
            _ => null,
        };
    }

    /// <summary>
    /// Collection order differs from GetChild: Expression is added before Alternative, so
    /// collectors see the receiver, then the expression, then the alternative.
    /// </summary>
    public override void CollectChildren(ChildCollector collector)
    {
        collector.Add(Receiver);
        collector.Add(Expression);
        collector.Add(Alternative);
    }
}
