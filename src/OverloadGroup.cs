/// <summary>The overloads of one method name in a Cx type.</summary>
internal sealed partial class OverloadGroup : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
