/*
 * Holds local variables as two maps, types and values by name, layered over an optional parent
 * node that answers lookups this scope misses. Declarations whose type is not yet resolved wait in
 * a pending map and move into both maps on their first FindType or Find. A name list of parent
 * keys then local keys is cached and rebuilt when the parent's NodeRevision or the local revision
 * changes.
 */
using System;

sealed class VariableScope : IResolver, IStringNode, IStringContainer, ConfigBase
{
	public static readonly IResolver Empty = new EmptyScope();

	private IMutableList<string> names;
	/// <summary>
	/// Created on first need and set back to null once emptied.
	/// </summary>
	private IDictionaryBase<string, ConfigExpression> pendingDeclarations;
	private readonly IDictionaryBase<string, ConfigType> types;
	private readonly IDictionaryBase<string, ConfigValue> values;
	private int cachedLocalRevision;
	private readonly IStringNode parent;
	private int cachedParentRevision;
	private int revision;
	
	
	public int Count {get{EnsureNames(); return names.Length;}}
	public ISequence<string> Keys {get{EnsureNames(); return names;}}
	public int NodeRevision {get{return (parent == null ? 0 : parent.NodeRevision) + LocalRevision;}}
	
	
	public VariableScope(IStringNode parent = null)
	{
		this.parent = parent;
		
		values = new ConfigHashMap<string, ConfigValue>(StringUtil.knz, StringUtil.koa, 12);
		types = new ConfigHashMap<string, ConfigType>(StringUtil.knz, StringUtil.koa, 12);
	}
	
	
	/// <summary>
	/// The value is left null so Find builds it from the type on first read; the revision bump
	/// invalidates cached names.
	/// </summary>
	public void DefineSymbol(string name, ConfigType type)
	{
		types.SetValue(name, type);
		values.SetValue(name, null);
		revision = ConfigRevision.NextFor(this);
	}
	
	public void DefineDeclaration(string name, ConfigExpression expression)
	{
		ConfigType type;
		// An unresolved declaration stays pending and out of Keys, since names come only from the
		// types map.
		if ((type = expression.ResultType).IsResolved)
		{
			DefineSymbol(name, type);
			return;
		}
		
		if (pendingDeclarations == null)
		{
			pendingDeclarations = new ConfigHashMap<string, ConfigExpression>(StringUtil.knz, StringUtil.koa, 12);
		}
		pendingDeclarations.SetValue(name, expression);
	}
	
	
	/// <summary>
	/// Unlike DefineSymbol, the value is created at once and returned for the caller to fill, and
	/// revision is not advanced.
	/// </summary>
	public ConfigValue BindSymbol(string name, ConfigType type)
	{
		var value = type.MakeValue();
		types.SetValue(name, type);
		values.SetValue(name, value);
		return value;
	}
	
	
	public bool ContainsField(string name)
	{
		EnsureNames();
		return names.Contains(name);
	}
	
	public IStringNode GetSubset(string name)
	{
		// Local names never yield a subset: null gives this scope, any other name goes to the
		// parent, or to the empty scope when there is none.
		if (name == null) {return this;}
		if (parent == null) {return Empty;}
		return parent.GetSubset(name);
	}
	
	public VariableDeclaration GetSchema(string name)
	{
		if (parent == null) {return null;}
		return parent.GetSchema(name);
	}
	
	public ConfigType FindType(string name)
	{
		var type = types.GetValueOrDefault(name, null);
		if (type == null)
		{
			if (pendingDeclarations != null)
			{
				// Promotion removes the declaration from the pending map and stores its type and a
				// fresh value locally.
				var declaration = pendingDeclarations.Remove(name, null);
				if (declaration != null)
				{
					if (pendingDeclarations.Length == 0) {pendingDeclarations = null;}
					var resolvedType = declaration.ResultType;
					types.SetValue(name, resolvedType);
					values.SetValue(name, resolvedType.MakeValue());
					return resolvedType;
				}
			}
			
			if (parent != null)
			{
				type = parent.FindType(name);
			}
		}
		return type;
	}
	
	public ConfigValue Find(string name, ConfigValue[] arguments = null)
	{
		// With arguments the local values are skipped, though pending declarations and the parent
		// are still consulted.
		ConfigValue result = (arguments == null ? values.GetValueOrDefault(name, null) : null);
		if (result == null)
		{
			// A key with a null value comes from DefineSymbol; after DefineSymbol("x", t), the
			// first Find("x") stores t.MakeValue() and later calls return that same object.
			if (arguments == null && values.ContainsKey(name))
			{
				result = types.GetValueOrDefault(name, null).MakeValue();
				values.SetValue(name, result);
				return result;
			}
			
			if (pendingDeclarations != null)
			{
				var declaration = pendingDeclarations.Remove(name, null);
				if (declaration != null)
				{
					if (pendingDeclarations.Length == 0) {pendingDeclarations = null;}
					var type = declaration.ResultType;
					types.SetValue(name, type);
					ConfigValue value;
					values.SetValue(name, value = type.MakeValue());
					return value;
				}
			}
		}
		
		if (result == null && parent != null)
		{
			result = parent.Find(name, arguments);
		}
		
		return result;
	}
	
	
	public ConfigType LookupSymbol(string name)
	{
		return ConfigType.LookupType(name, null, null);
	}
	
	public void SetVariable(string name, ConfigValue value)
	{
		var current = ConfigLookup.Find(this, name, null);
		// An equal value leaves the revision alone; otherwise the existing value object is updated
		// in place.
		if (current.Equals(value)) {return;}
		current.CopyFrom(value);
		revision = ConfigRevision.NextFor(this);
	}
	

    private int LocalRevision{get{return (revision + ConfigEnumerable<ConfigValue>.Total(values.SecondValues));}}
    
    private void EnsureNames()
    {
		if (names != null)
		{
            int currentRevision;
			// Each revision is compared with the one recorded at the last check, so a change in
			// the parent or in this scope forces a rebuild.
			if (parent != null && (currentRevision = parent.NodeRevision) != cachedParentRevision)
			{
				names = null;
				cachedParentRevision = currentRevision;
			}
			if ((currentRevision = LocalRevision) != cachedLocalRevision)
			{
				names = null;
				cachedLocalRevision = currentRevision;
			}
		}
		if (names != null) {return;}
		
		names = new KeyBuffer<string>(StringUtil.knz, StringUtil.koa, 12);
		if (parent != null) {names.AddRange(parent.Keys);}
		names.AddRange(types.FirstKeys);
    }
}
