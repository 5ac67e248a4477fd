/// <summary>
/// A switch statement of the code model: the selector and its sections.
/// </summary>
internal sealed class SwitchNode : Statement2
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Selector;
    public readonly ItemList<SwitchSection>.ChildListSlot Sections;

    public override int ChildCount => 2;

    public SwitchNode()
    {
        Selector = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
        Sections = new ItemList<SwitchSection>.ChildListSlot(this);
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
            0 => Selector,
            1 => Sections,
            _ => null,
        };
    }
}

/// <summary>
/// One section of a switch: its case labels and the statements they share.
/// </summary>
internal sealed class SwitchSection : DeferredMember
{
    public readonly ItemList<CaseLabel>.ChildListSlot Labels;
    public readonly ItemList<Statement2>.ChildListSlot Statements;

    public override int ChildCount => 2;

    public SwitchSection()
    {
        Labels = new ItemList<CaseLabel>.ChildListSlot(this);
        Statements = new ItemList<Statement2>.ChildListSlot(this);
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
            0 => Labels,
            1 => Statements,
            _ => null,
        };
    }
}

/// <summary>
/// A case label; a label without a value is the default label.
/// </summary>
internal sealed class CaseLabel : DeferredMember
{
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference Value;

    public override int ChildCount => 1;

    public CaseLabel()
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
