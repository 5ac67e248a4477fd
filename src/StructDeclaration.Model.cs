internal sealed partial class StructDeclaration
{
    /// <summary>The interfaces the struct implements: a struct's base types are all interfaces.</summary>
    public ItemList<TypeReference> Interfaces => BaseTypes;

    /// <summary>The member groups of the struct (the converter fills them); same as AttributeLists.</summary>
    public ItemList<AttributeSection>.ChildListSlot Members => AttributeLists;
}
