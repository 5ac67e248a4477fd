/// <summary>
/// A named, serializable catalog of INamedItem: find or search by kind, name and authority, list
/// items or GeoObjectRef slots, and locate an item's slot.
/// </summary>
internal interface IItemCatalog : ISerializable
{
	string Name { get; }

	INamedItem Find(TokenKind kind, string name, Authority authority);

	INamedItem[] FindAll(TokenKind kind);

	INamedItem[] FindAll();

	GeoObjectRef[] GetSlots(TokenKind kind);

	GeoObjectRef[] GetSlots();

	INamedItem Search(TokenKind kind, string name, Authority authority);

	GeoObjectRef Locate(INamedItem item);
}
