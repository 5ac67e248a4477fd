/*
 * Keeps a name-to-value map layered over an optional parent node, searching local entries first
 * and falling back to the parent. Count, Keys, ContainsField and NodeRevision each combine the
 * local map with the parent's answer. NodeRevision also sums the revisions of the stored values,
 * so changes inside them show up in the table's revision.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal sealed class ConfigTable : IStringNode, IStringContainer, ConfigBase
{
	private readonly IDictionaryBase<string, ConfigValue> entries;
	private readonly IStringNode parent;
	private int revision;

	public int Count
	{
		// The parent's Count is added as-is, without removing names that also appear locally.
		get { return entries.Length + (parent == null ? 0 : parent.Count); }
	}
	public ISequence<string> Keys
	{
		get
		{
			if (parent != null)
			{
				KeyBuffer<string> keys = new KeyBuffer<string>(StringUtil.Comparer, StringUtil.Hasher, 12);
				keys.AddRange(entries.FirstKeys);
				keys.AddRange(parent.Keys);
				return keys;
			}
			return entries.FirstKeys;
		}
	}
	public int NodeRevision
	{
		get { return revision + ConfigEnumerable<ConfigValue>.SumRevisions(entries.SecondValues) + (parent == null ? 0 : parent.NodeRevision); }
	}

	public ConfigTable(IStringNode parentNode = null)
	{
		parent = parentNode;
		entries = new ConfigHashMap<string, ConfigValue>(StringUtil.Comparer, StringUtil.Hasher, 12);
	}
	public bool ContainsField(string name)
	{
		return entries.ContainsKey(name) || (parent != null && parent.ContainsField(name));
	}
	public IStringNode GetSubset(string name)
	{
		// A null name means this table itself. Any other name is served by the parent, or by
		// VariableScope.Empty when there is no parent.
		if (name == null)
		{
			return this;
		}
		if (parent != null)
		{
			return parent.GetSubset(name);
		}
		return VariableScope.Empty;
	}
	public VariableDeclaration GetSchema(string name)
	{
		return null;
	}
	public ConfigType FindType(string name)
	{
		ConfigValue value;
		if ((value = Find(name)) == null)
		{
			return null;
		}
		return value.ValueType;
	}
	public ConfigValue Find(string name, ConfigValue[] results = null)
	{
		// When a results array is passed, only the parent is asked and local entries are not
		// searched. Without a parent the result is null.
		if (results != null)
		{
			if (parent != null)
			{
				return parent.Find(name, results);
			}
			return null;
		}
		ConfigValue found = entries.GetValueOrDefault(name, null);
		if (found == null && parent != null)
		{
			found = parent.Find(name);
		}
		return found;
	}
	public void Add(string name, ConfigValue value)
	{
		// The revision is taken before the entry is stored.
		revision = ConfigRevision.Next(this);
		entries.SetValue(name, value);
	}
}
