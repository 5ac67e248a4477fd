/// <summary>
/// An entry of a documentation list that names a type: the type reference, held as an expression
/// (as the exception list of a declaration's documentation does).
/// </summary>
internal sealed class lv : Statement2
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference iwk;

    public override int ChildCount => 1;

    public lv()
    {
        iwk = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? iwk : null;
    }

    public override void CollectChildren(ChildCollector collector)
    {
        collector.iwj(iwk);
    }
}
