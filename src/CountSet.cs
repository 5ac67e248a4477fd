using System.Collections.Generic;

/// <summary>
/// A hash map from keys to values that keeps its pairs in insertion order. Keys compare with their
/// default equality.
/// </summary>
internal sealed class CountSet<TKey, TValue> : CollectionView<MapEntry<TKey, TValue>>, IDictionaryBase<TKey, TValue>
{
    private readonly Dictionary<TKey, TValue> map;
    private readonly List<TKey> order;

    public CountSet(int capacity)
    {
        map = new Dictionary<TKey, TValue>(capacity);
        order = new List<TKey>(capacity);
    }

    public override int Count => map.Count;

    public ISequence<TKey> Keys => new ArrayList<TKey>(order.ToArray(), -1, null);

    public ISequence<TKey> FirstKeys => Keys;

    public ISequence<TValue> SecondValues => new ArrayList<TValue>(order.ConvertAll(key => map[key]).ToArray(), -1, null);

    public bool ContainsKey(TKey key) => map.ContainsKey(key);

    public TValue GetValueOrDefault(TKey key, TValue fallback = default)
    {
        TValue value;
        return map.TryGetValue(key, out value) ? value : fallback;
    }

    public TValue GetOrDefault(TKey key, TValue fallback = default) => GetValueOrDefault(key, fallback);

    public TValue Get(TKey key, TValue fallback = default) => GetValueOrDefault(key, fallback);

    /// <summary>Sets the value of the key and returns the value it replaced (default when new).</summary>
    public TValue SetValue(TKey key, TValue value)
    {
        TValue old;
        if (!map.TryGetValue(key, out old))
        {
            order.Add(key);
            old = default(TValue);
        }
        map[key] = value;
        return old;
    }

    public TValue Set(TKey key, TValue value) => SetValue(key, value);

    public TValue Add(TKey key, TValue value) => SetValue(key, value);

    /// <summary>Removes the key and returns its value, or fallback when it was absent.</summary>
    public TValue Remove(TKey key, TValue fallback = default)
    {
        TValue value;
        if (!map.TryGetValue(key, out value))
        {
            return fallback;
        }
        map.Remove(key);
        order.Remove(key);
        return value;
    }

    public void Clear()
    {
        map.Clear();
        order.Clear();
    }

    public override IEnumerator<MapEntry<TKey, TValue>> GetEnumerator()
    {
        foreach (TKey key in order)
        {
            yield return new MapEntry<TKey, TValue>(key, map[key]);
        }
    }
}
