/// <summary>An array type of a Cx type reference.</summary>
internal sealed partial class ArrayType : TypeSymbol
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
