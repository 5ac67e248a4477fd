internal sealed partial class ConfigHashMap<TKey, TValue>
{
    /// <summary>A copy of the values.</summary>
    public TValue[] ValueArray => SecondValues.__n42825cb2f8ce69d3fd913986();
}

internal sealed partial class ConfigHashMap<TKey, TValue>
{
    /// <summary>Same as <see cref="GetOrDefault"/>.</summary>
    public TValue Lookup(TKey key, TValue defaultValue) => GetOrDefault(key, defaultValue);

    /// <summary>A snapshot of the values, so the map may change while they are visited.</summary>
    public System.Collections.Generic.List<TValue> Values => new System.Collections.Generic.List<TValue>(map.Values);
}
