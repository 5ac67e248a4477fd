/// <summary>A constructor declaration of a Cx type.</summary>
internal sealed partial class MethodSymbol : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
