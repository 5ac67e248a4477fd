using System;
using System.Collections.Generic;

/// <summary>A key with its value, as stored in the maps.</summary>
internal readonly struct MapEntry<TKey, TValue> : IEquatable<MapEntry<TKey, TValue>>
{
    public readonly TKey Key;
    public readonly TValue Value;

    public MapEntry(TKey key, TValue value)
    {
        Key = key;
        Value = value;
    }

    public TKey pio => Key;
    public TValue pip => Value;

    public bool Equals(MapEntry<TKey, TValue> other) =>
        EqualityComparer<TKey>.Default.Equals(Key, other.Key) && EqualityComparer<TValue>.Default.Equals(Value, other.Value);

    public override bool Equals(object obj) => obj is MapEntry<TKey, TValue> other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Key, Value);

    public override string ToString() => "[" + Key + ", " + Value + "]";
}
