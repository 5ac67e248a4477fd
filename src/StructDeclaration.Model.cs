internal sealed partial class StructDeclaration
{
    /// <summary>The interfaces the struct implements: a struct's base types are all interfaces.</summary>
    public ItemList<TypeReference> Interfaces => BaseTypes;
}
