/// <summary>An enum declaration of a Cx code unit with its items.</summary>
internal sealed partial class ParameterList : SymbolModifier
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
