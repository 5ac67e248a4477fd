internal sealed partial class StructDeclaration
{
    /// <summary>
    /// The member sections of the struct, as the C# writer writes them as regions; same as
    /// <see cref="TypeSymbol2.AttributeLists"/>.
    /// </summary>
    public ItemList<AttributeSection>.ChildListSlot Regions => AttributeLists;

    /// <summary>
    /// The member sections of the struct, as the C++ writer walks them; same as
    /// <see cref="TypeSymbol2.AttributeLists"/>.
    /// </summary>
    public ItemList<AttributeSection>.ChildListSlot MemberLists => AttributeLists;

    /// <summary>
    /// True for a struct that implements IEquatable; the C++ header derives it from the runtime's
    /// equatable struct base.
    /// </summary>
    public bool IsEquatable => IsDerivedFrom(WellKnownNames.EquatableName);
}
