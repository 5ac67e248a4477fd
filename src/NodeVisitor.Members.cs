/// <summary>
/// The node kinds of IVisitor that the other half of NodeVisitor does not list; ignored like the
/// rest.
/// </summary>
internal partial class NodeVisitor
{
    [Hook]
    public virtual void Visit(ModifierList node, object context) { }
    [Hook]
    public virtual void Visit(NullLiteral node, object context) { }
    [Hook]
    public virtual void Visit(OverloadGroup node, object context) { }
}
