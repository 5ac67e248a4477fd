/// <summary>A parameter of a Cx method: variable, passing mode and attributes.</summary>
internal sealed partial class ParameterInfo : SymbolNode
{
    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);
}
