using System;
using System.Collections.Generic;

/// <summary>An indexed list that holds each item once, in the order of first addition.</summary>
internal sealed class PathCollection<T> : IndexedListBase<T>
{
    private readonly List<T> items;

    public PathCollection(Equality<T> equality, int capacity) : base(equality)
    {
        items = new List<T>(capacity);
    }

    public PathCollection(int capacity) : this(null, capacity)
    {
    }

    public override int Count => items.Count;

    /// <summary>A copy of the items in order, Count long.</summary>
    public T[] Items => items.ToArray();

    /// <summary>Appends the item unless it is already present; false when it was.</summary>
    public override bool Add(T item)
    {
        if (IndexOf(item) >= 0)
        {
            return false;
        }
        items.Add(item);
        return true;
    }

    public override void Clear() => items.Clear();

    public override bool Remove(T item)
    {
        int index = IndexOf(item);
        if (index < 0)
        {
            return false;
        }
        items.RemoveAt(index);
        return true;
    }

    public override T GetAt(int index) => items[index];

    public override int IndexOf(T item)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (ItemEquals(items[i], item))
            {
                return i;
            }
        }
        return -1;
    }

    public override void SetAt(int index, T item) => items[index] = item;

    public override T RemoveAt(int index)
    {
        T item = items[index];
        items.RemoveAt(index);
        return item;
    }

    public override void RemoveRange(int index, int count) => items.RemoveRange(index, count);

    public void RemoveSpan(int index, int count) => items.RemoveRange(index, count);

    public override T ReplaceAt(int index, T item)
    {
        T old = items[index];
        items[index] = item;
        return old;
    }

    public override IEnumerator<T> GetEnumerator() => items.GetEnumerator();
}
