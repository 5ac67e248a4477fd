/// <summary>
/// Statement node with nullable body, callee and argument references, exposed by index 0 to 2;
/// Accept visits the base first and then this node.
/// </summary>
internal sealed class CompositeNode : Statement2
{
    public readonly ReferenceNode.SingleReference<Statement2>.NullableSingleReference Body;
    public readonly ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference Callee;
    public readonly ReferenceNode.SingleReference<ParameterDeclaration>.NullableSingleReference Argument;
    public override int NodeKind => 3;
    public CompositeNode()
    {
        Body = new ReferenceNode.SingleReference<Statement2>.NullableSingleReference(this);
        Argument = new ReferenceNode.SingleReference<ParameterDeclaration>.NullableSingleReference(this);
        Callee = new ReferenceNode.SingleReference<CallableSymbol>.NullableSingleReference(this);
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
            0 => Body,
            1 => Callee,
            2 => Argument,
            _ => null,
        };
    }

    public override void CollectChildren(ChildCollector collector)
    {
        collector.Add(Body);
        collector.Add(Callee);
        // The cast reaches the Body member declared on DeferredMember, which this class's Body
        // field hides. The member found there by the exception type name is added at warning
        // severity; Argument is not collected.
        collector.Add(((DeferredMember)this).Body.FindByName(WellKnownNames.ExceptionType, true), ThrowSeverity.Warning);
    }
}
