internal sealed partial class ConfigHashMap<TKey, TValue>
{
    /// <summary>Same as <see cref="Put"/>.</summary>
    public TValue __nb6908c6ec464d15ed3bed719(TKey key, TValue value) => Put(key, value);

    /// <summary>Removes the key and returns its value, or the default value when it was absent.</summary>
    public TValue __ne8e1f3a369195a4364dec018(TKey key, TValue defaultValue) => Remove(key, defaultValue);

    /// <summary>The keys.</summary>
    public ISequence<TKey> aktx => FirstKeys;

    /// <summary>A copy of the values.</summary>
    public TValue[] akty => SecondValues.__n42825cb2f8ce69d3fd913986();
}

internal sealed partial class ConfigHashMap<TKey, TValue>
{
    /// <summary>Same as <see cref="GetOrDefault"/>.</summary>
    public TValue Lookup(TKey key, TValue defaultValue) => GetOrDefault(key, defaultValue);

    /// <summary>A snapshot of the values, so the map may change while they are visited.</summary>
    public System.Collections.Generic.List<TValue> Values => new System.Collections.Generic.List<TValue>(map.Values);
}
