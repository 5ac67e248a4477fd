
/// <summary>
/// A statement node with two nullable single-reference children: Body holds a Statement2 and
/// Statements holds a CallableSymbol. GetChild exposes them at indices 0 and 1, and CollectChildren
/// gathers them in that same order.
/// </summary>
internal sealed class BlockContainer : Statement2
{
    public readonly ReferenceNode.SingleReference<Statement2>.NullableSingleReference Body;
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Statements;

    public override int ChildCount
    {
        get { return 2; }
    }

    public BlockContainer()
    {
        Statements = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
        Body = new ReferenceNode.SingleReference<Statement2>.NullableSingleReference(this);
    }

    /// <summary>
    /// Runs the base class's Accept before the visitor's callback for this node, so base handling
    /// comes first.
    /// </summary>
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
                return Body;
            case 1:
                return Statements;
            default:
                return null;
        }
    }

    public override void CollectChildren(ChildCollector collector)
    {
        collector.Collect(Body);
        collector.Collect(Statements);
    }
}
