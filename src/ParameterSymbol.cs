/// <summary>An item of a Cx enum declaration.</summary>
internal sealed partial class ParameterSymbol : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
