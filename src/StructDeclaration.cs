/// <summary>A struct declaration of the PSI code model.</summary>
internal sealed partial class StructDeclaration : TypeSymbol2
{
    public override SymbolKind TypeKind => SymbolKind.Struct;

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        return index switch
        {
            0 => Attributes,
            1 => BaseTypes,
            2 => ImplementsList,
            3 => Modifiers,
            4 => Name,
            5 => AttributeLists,
            6 => ChildNodes,
            _ => null,
        };
    }
}
