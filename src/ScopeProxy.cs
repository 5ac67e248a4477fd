/// <summary>
/// Forwards every scope member to the wrapped resolver, so the caller sees only those members and
/// not the wrapped object itself.
/// </summary>
sealed class ScopeProxy : IResolver, IStringNode, IStringContainer, ConfigBase
{
	[Expression] private readonly IResolver inner;
    internal ScopeProxy(IResolver inner){this.inner = inner;}
	
	
	public int Count {get{return inner.Count;}}
	public ISequence<string> Keys {get{return inner.Keys;}}
	public int ajao {get{return inner.ajao;}}
	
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
	
	public ConfigType __n876f3919e19ca9bbad33e883(string name)
	{
		return inner.__n876f3919e19ca9bbad33e883(name);
	}
	
	public ConfigValue Find(string name, ConfigValue[] arguments = null)
	{
		// The cast picks the IStringNode overload of Find, the same one the other scopes
		// implement.
		return ((IStringNode)inner).Find(name, arguments);
	}
	
	public ConfigType LookupSymbol(string name)
	{
		return inner.LookupSymbol(name);
	}
	
	public void __n44eb6066f6a64165dbebab16(string name, ConfigValue value)
	{
		inner.__n44eb6066f6a64165dbebab16(name, value);
	}
}
