/// <summary>
/// A throw statement of the code model, with the thrown value; a declaration's default signature
/// holds one per documented exception type, throwing a reference to that type.
/// </summary>
internal sealed class lv : Statement2
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference value;

    public override int ChildCount => 1;

    /// <summary>The thrown value, as the converter and the visitors name it.</summary>
    public ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Value => value;

    public lv()
    {
        value = new ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? value : null;
    }

    public override void CollectChildren(ChildCollector collector)
    {
        collector.Collect(value);
        collector.Add(value.RawValue?.ReturnType?.Declaration, ThrowSeverity.Throws);
    }
}
