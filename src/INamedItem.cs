/// <summary>
/// A serializable, equatable item identified by Name and TokenKind.
/// </summary>
internal interface INamedItem : ISerializable, IFactory, System.IEquatable<INamedItem>
{
	string Name { get; }

	TokenKind Kind { get; }
}
