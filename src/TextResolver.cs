internal sealed partial class TextResolver : IPropertyBag
{
	public int CacheCount
	{
		get
		{
			return entries.Count;
		}
	}

	public IPropertyBag Fallback
	{
		set
		{
			fallback = value;
		}
	}

	public TextResolver(IPropertyBag parent = null)
	{
		fallback = parent;
		entries = new ConfigHashMap<string, string>(StringUtil.KeyHasher, StringUtil.KeyComparer, 12);
	}

	/// <summary>
	/// A null or empty key is returned unchanged. A stored empty string also yields the key itself,
	/// without consulting the fallback. Only a key with no entry is passed on to the fallback, or
	/// returned as-is when there is none.
	/// </summary>
	public string Get(string key)
	{
		if (StringUtil.IsEmpty(key))
		{
			return key;
		}
		string result;
		if ((result = entries.GetOrDefault(key, null)) != null)
		{
			if (result.Length <= 0)
			{
				return key;
			}
			return result;
		}
		else
		{
			if (fallback != null)
			{
				return fallback.Get(key);
			}
			return key;
		}
	}

	/// <summary>
	/// A null value removes the entry, so later lookups fall through to the fallback again.
	/// </summary>
	public void Set(string key, string value)
	{
		if (value == null)
		{
			entries.Remove(key, null);
			return;
		}
		entries.Put(key, value);
	}

	private readonly ConfigHashMap<string, string> entries;

	private IPropertyBag fallback;
}
