/// <summary>
/// Looks up strings by key or by Category, with an optional fallback that defaults to null.
/// </summary>
internal interface INameLookup : System.IEquatable<INameLookup>, IFactory
{
	IReadOnlyList<string> Keys { get; }

	[HotPath]
	string Lookup(string key, string fallback = null);

	[HotPath]
	string Lookup(Category category, string fallback = null);
}
