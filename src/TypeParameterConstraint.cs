/// <summary>A type parameter of a Cx declaration with its variance and constraints.</summary>
internal sealed partial class TypeParameterConstraint : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
