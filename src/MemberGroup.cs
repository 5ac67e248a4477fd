/// <summary>A region of a Cx type: its text and the members inside it.</summary>
internal sealed partial class MemberGroup : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
