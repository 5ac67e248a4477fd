using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A growable list of effect slots indexed by id. Reading past the end gives the default value
/// the list was made with; writing past the end grows it, filling the gap with that default.
/// </summary>
internal sealed class EffectList<T> : IEnumerable<T>
{
    private readonly T defaultValue;
    private T[] items;
    private int count;

    public EffectList(T defaultValue = default, int capacity = 8)
    {
        this.defaultValue = defaultValue;
        items = new T[capacity < 1 ? 1 : capacity];
    }

    public int Count => count;

    public int Length => count;

    public T Get(int index)
    {
        return index < 0 || index >= count ? defaultValue : items[index];
    }

    public void Set(int index, T value)
    {
        if (index >= items.Length)
        {
            T[] grown = new T[MathUtil.Max(index + 1, items.Length * 2)];
            System.Array.Copy(items, grown, count);
            items = grown;
        }
        for (int i = count; i < index; i++)
        {
            items[i] = defaultValue;
        }
        items[index] = value;
        if (index >= count)
        {
            count = index + 1;
        }
    }

    public T GetSlot(int index) => Get(index);

    public void SetSlot(int index, T value) => Set(index, value);

    /// <summary>Tells whether some slot holds the value.</summary>
    public bool Contains(T value)
    {
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for (int i = 0; i < count; i++)
        {
            if (comparer.Equals(items[i], value))
            {
                return true;
            }
        }
        return false;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < count; i++)
        {
            yield return items[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
