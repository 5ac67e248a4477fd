/// <summary>The modifiers of a Cx declaration.</summary>
internal sealed partial class ModifierList : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
