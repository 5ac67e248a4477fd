/// <summary>
/// Wraps another resolver and forwards each member to it unchanged, so counts, keys, revisions and
/// lookups are those of the inner scope. SetVariable writes through as well, so a change made via
/// the proxy is a change to the inner resolver.
/// </summary>
sealed class ScopeProxy : IResolver, IStringNode, IStringContainer, ConfigBase
{
	[Expression] private readonly IResolver inner;
    internal ScopeProxy(IResolver inner){this.inner = inner;}
	
	
	public int Count {get{return inner.Count;}}
	public ISequence<string> Keys {get{return inner.Keys;}}
	public int NodeRevision {get{return inner.NodeRevision;}}
	
	public bool ContainsField(string name)
	{
		return inner.ContainsField(name);
	}
	
	public IStringNode GetSubset(string name)
	{
		return inner.GetSubset(name);
	}
	
	public VariableDeclaration GetSchema(string name)
	{
		return inner.GetSchema(name);
	}
	
	public ConfigType FindType(string name)
	{
		return inner.FindType(name);
	}
	
	public ConfigValue Find(string name, ConfigValue[] arguments = null)
	{
		return inner.Find(name, arguments);
	}
	
	public ConfigType LookupSymbol(string name)
	{
		return inner.LookupSymbol(name);
	}
	
	public void SetVariable(string name, ConfigValue value)
	{
		inner.SetVariable(name, value);
	}
}
