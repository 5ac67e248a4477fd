/// <summary>A string literal of a Cx expression (regular or verbatim).</summary>
internal sealed partial class StringLiteral : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
