using System.Collections.Generic;

/// <summary>
/// A hash map whose keys are compared by the given equality and hash delegates (or the defaults).
/// </summary>
internal sealed partial class ConfigHashMap<TKey, TValue> : CollectionView<MapEntry<TKey, TValue>>, IDictionaryBase<TKey, TValue>
{
    private sealed class KeyComparer : IEqualityComparer<TKey>
    {
        private readonly Selector<TKey> hash;
        private readonly Equality<TKey> equality;

        public KeyComparer(Selector<TKey> hash, Equality<TKey> equality)
        {
            this.hash = hash;
            this.equality = equality;
        }

        public bool Equals(TKey x, TKey y)
        {
            return equality != null ? equality(x, y) : EqualityComparer<TKey>.Default.Equals(x, y);
        }

        public int GetHashCode(TKey key)
        {
            return hash != null ? hash(key) : EqualityComparer<TKey>.Default.GetHashCode(key);
        }
    }

    private readonly Dictionary<TKey, TValue> map;

    public ConfigHashMap(int capacity)
    {
        map = new Dictionary<TKey, TValue>(capacity);
    }

    public ConfigHashMap(Equality<TKey> equality, int capacity)
        : this(null, equality, capacity)
    {
    }

    public ConfigHashMap(Equality<TKey> equality, Selector<TKey> hash, int capacity)
        : this(hash, equality, capacity)
    {
    }

    /// <summary>Keys are equal when the comparison gives 0.</summary>
    public ConfigHashMap(Selector<TKey> hash, Comparison2<TKey> comparison, int capacity)
        : this(hash, (left, right) => comparison(left, right) == 0, capacity)
    {
    }

    public ConfigHashMap(Comparison2<TKey> comparison, Selector<TKey> hash, int capacity)
        : this(hash, comparison, capacity)
    {
    }

    /// <summary>Keys compare by the key equality; the map's operations need no value equality.</summary>
    public ConfigHashMap(Equality<TKey> keyEquality, Equality<TValue> valueEquality, int capacity)
        : this(null, keyEquality, capacity)
    {
    }

    public ConfigHashMap(Selector<TKey> hash, Equality<TKey> equality, int capacity)
    {
        map = new Dictionary<TKey, TValue>(capacity, new KeyComparer(hash, equality));
    }

    public override int Count
    {
        get { return map.Count; }
    }

    public ISequence<TKey> FirstKeys
    {
        get { return new ArrayList<TKey>(new List<TKey>(map.Keys).ToArray(), -1, null); }
    }

    public ISequence<TValue> SecondValues
    {
        get { return new ArrayList<TValue>(new List<TValue>(map.Values).ToArray(), -1, null); }
    }

    /// <summary>A snapshot of the keys, so the map may change while they are visited.</summary>
    public ArrayList<TKey> Keys
    {
        get { return new ArrayList<TKey>(new List<TKey>(map.Keys).ToArray(), -1, null); }
    }

    public bool ContainsKey(TKey key)
    {
        return key != null && map.ContainsKey(key);
    }

    public TValue Get(TKey key)
    {
        return map[key];
    }

    /// <summary>Same as <see cref="GetOrDefault"/>.</summary>
    public TValue Get(TKey key, TValue defaultValue) => GetOrDefault(key, defaultValue);

    public TValue GetOrDefault(TKey key, TValue defaultValue)
    {
        TValue value;
        // The map holds no null key, so looking one up (such as an unset name) finds nothing.
        return key != null && map.TryGetValue(key, out value) ? value : defaultValue;
    }

    public TValue GetValueOrDefault(TKey key, TValue defaultValue)
    {
        return GetOrDefault(key, defaultValue);
    }

    public void Set(TKey key, TValue value)
    {
        map[key] = value;
    }

    /// <summary>Stores the value and returns the one it replaced, or the default value.</summary>
    public TValue SetValue(TKey key, TValue value)
    {
        TValue old;
        map.TryGetValue(key, out old);
        map[key] = value;
        return old;
    }

    public TValue Put(TKey key, TValue value)
    {
        return SetValue(key, value);
    }

    public bool Remove(TKey key)
    {
        return map.Remove(key);
    }

    /// <summary>Removes the key and returns its value, or the default value when it was absent.</summary>
    public TValue Remove(TKey key, TValue defaultValue)
    {
        TValue value;
        return map.Remove(key, out value) ? value : defaultValue;
    }

    public TValue Take(TKey key, TValue defaultValue)
    {
        return Remove(key, defaultValue);
    }

    public void Clear()
    {
        map.Clear();
    }

    public void Reset()
    {
        map.Clear();
    }

    public override IEnumerator<MapEntry<TKey, TValue>> GetEnumerator()
    {
        foreach (KeyValuePair<TKey, TValue> pair in map)
        {
            yield return new MapEntry<TKey, TValue>(pair.Key, pair.Value);
        }
    }
}
