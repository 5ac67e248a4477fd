/// <summary>An attribute of a Cx declaration: its type and arguments.</summary>
internal sealed partial class AttributeSymbol : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
