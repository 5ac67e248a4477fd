using System.Collections.Generic;

internal sealed partial class ConfigHashMap<TKey, TValue>
{
    /// <summary>Same as <see cref="GetOrDefault"/>.</summary>
    public TValue Lookup(TKey key, TValue defaultValue) => GetOrDefault(key, defaultValue);

    /// <summary>A snapshot of the values, so the map may change while they are visited.</summary>
    public List<TValue> Values => new List<TValue>(map.Values);
}
