/// <summary>
/// Scope with no names: every lookup misses, but type lookup still reaches the global types through
/// LookupType.
/// </summary>
[Singleton]
sealed class EmptyScope : IResolver, IStringNode, IStringContainer, ConfigBase
{
	/// <summary>
	/// Shared by every instance, so Keys always hands out the same empty sequence, matching a Count
	/// of zero.
	/// </summary>
	private static readonly ISequence<string> NoKeys = new EmptyList<string>();
	
	
	public int Count {get{return 0;}}
	public ISequence<string> Keys {get{return NoKeys;}}
	
	
	public int NodeRevision
	{
		get
		{
			return 0;
		}
	}
	
	public bool ContainsField(string name)
	{
		return false;
	}
	
	/// <summary>
	/// Returns itself for every name, null included, so walking down nested subsets stays in an
	/// empty scope instead of reaching null.
	/// </summary>
	public IStringNode GetSubset(string name)
	{
		return this;
	}
	
	public VariableDeclaration GetSchema(string name)
	{
		return null;
	}
	
	public ConfigType FindType(string name)
	{
		return null;
	}
	
	public ConfigValue Find(string name, ConfigValue[] arguments = null)
	{
		return null;
	}
	
	public ConfigType LookupSymbol(string name)
	{
		return ConfigType.LookupType(name, null, null);
	}
	
	public void SetVariable(string name, ConfigValue value)
	{
		// Throws for every name, since no variable here can receive the value.
		throw ConfigException.UnresolvedIdentifier("ConfigScope_Empty.SetVariable", name);
	}
}
