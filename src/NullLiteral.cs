/// <summary>The null literal of a Cx expression.</summary>
internal sealed partial class NullLiteral : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
