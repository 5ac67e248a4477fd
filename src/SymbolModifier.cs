/// <summary>A type declaration of a Cx code unit (class, struct, interface or enum).</summary>
internal abstract partial class SymbolModifier : SymbolNode
{
}
