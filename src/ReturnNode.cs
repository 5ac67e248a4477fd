/// <summary>
/// A return statement of the code model, with its optional value.
/// </summary>
internal sealed class ReturnNode : Statement2
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Value;

    public override int ChildCount => 1;

    /// <summary>The returned value, as the writers name it.</summary>
    public ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Expression => Value;

    /// <summary>The returned value, as the owner-reference walk names it.</summary>
    public ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Result => Value;

    /// <summary>The member whose body holds the statement: its type is the type of the returned value.</summary>
    public Symbol Method => FindAncestor<Symbol>();

    /// <summary>A return assigns its value (the operand) to the result of the member (the target).</summary>
    public ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Operand => Value;

    public Symbol Target => Method;

    /// <summary>The returned value, as the ownership rules name it.</summary>
    public ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference ValueRef => Value;

    /// <summary>The member that receives the returned value: its root's attributes say whether it takes ownership.</summary>
    public Symbol Parameter => Method;

    public ReturnNode()
    {
        Value = new ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? Value : null;
    }
}
