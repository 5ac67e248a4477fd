/// <summary>A method or operator declaration of a Cx type.</summary>
internal sealed partial class OverloadCandidate : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
