/// <summary>A named type of a Cx type reference.</summary>
internal sealed partial class ValueTypeNode : TypeSymbol
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
