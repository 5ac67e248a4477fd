/// <summary>A property or indexer declaration of a Cx type.</summary>
internal sealed partial class PropertySymbol : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
