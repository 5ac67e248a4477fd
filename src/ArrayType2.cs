/// <summary>A generic type of a Cx type reference: name and type arguments.</summary>
internal sealed partial class ArrayType2 : TypeSymbol
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
