/// <summary>A type reference of the Cx code model (predefined, named, generic or array type).</summary>
internal abstract partial class TypeSymbol : SymbolNode
{
}
