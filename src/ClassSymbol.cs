/// <summary>A class, struct or interface declaration of a Cx code unit.</summary>
internal sealed partial class ClassSymbol : SymbolModifier
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
