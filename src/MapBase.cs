using System.Collections.Generic;

/// <summary>
/// Base of the ordered maps: a read-only view of key/value pairs whose keys are ordered by the
/// comparison given to the constructor.
/// </summary>
internal abstract class MapBase<TKey, TValue> : CollectionView<MapEntry<TKey, TValue>>
{
    private readonly Comparison2<TKey> keyComparison;

    protected MapBase(Comparison2<TKey> keyComparison)
    {
        this.keyComparison = keyComparison;
    }

    public abstract ISequence<TKey> Keys { get; }

    public abstract ISequence<TValue> Values { get; }

    public ISequence<TKey> FirstKeys
    {
        get { return Keys; }
    }

    public ISequence<TValue> SecondValues
    {
        get { return Values; }
    }

    public MapEntry<TKey, TValue> FirstPair
    {
        get { return First(); }
    }

    public TKey FirstItem
    {
        get { return First().Key; }
    }

    public MapEntry<TKey, TValue> LastPair
    {
        get { return Last(); }
    }

    public TKey LastItem
    {
        get { return Last().Key; }
    }

    public abstract bool ContainsKey(TKey key);

    public abstract TValue GetValueOrDefault(TKey key, TValue fallback = default(TValue));

    /// <summary>
    /// A pair is contained when its key is present with an equal value.
    /// </summary>
    public override bool Contains(MapEntry<TKey, TValue> pair)
    {
        return ContainsKey(pair.Key) && EqualityComparer<TValue>.Default.Equals(GetValueOrDefault(pair.Key), pair.Value);
    }

    /// <summary>
    /// Compares two keys with the map's key order.
    /// </summary>
    protected int CompareKeys(TKey left, TKey right)
    {
        return keyComparison(left, right);
    }
}
