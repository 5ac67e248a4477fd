/// <summary>
/// Statement node holding one nullable reference to a callable target, exposed as child 0 and
/// passed to the collector. Accept runs the base visit before the visitor's own Visit for this
/// node.
/// </summary>
internal sealed class ReferenceNode2 : Statement2
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference TargetRef;
    public override int NodeKind => 1;
    public ReferenceNode2()
    {
        TargetRef = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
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
            0 => TargetRef,
            _ => null,
        };
    }

    public override void CollectChildren(ChildCollector collector)
    {
        collector.Add(TargetRef);
    }
}
