/// <summary>A field declaration of a Cx type.</summary>
internal sealed partial class StructField : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
