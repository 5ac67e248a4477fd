/// <summary>A struct declaration of the PSI code model.</summary>
internal sealed partial class StructDeclaration : TypeSymbol2
{
    public override void Accept(INodeVisitor2 visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
}
