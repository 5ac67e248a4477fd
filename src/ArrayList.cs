using System;
using System.Collections.Generic;

/// <summary>
/// Growable array list. Items compare with the given equality, or with the default one.
/// </summary>
internal sealed class ArrayList<T> : IndexedListBase<T>, IReadOnlyArray<T>
{
    private T[] items;
    private int count;

    public ArrayList(Equality<T> equality, int capacity) : base(equality)
    {
        items = new T[Math.Max(capacity, 0)];
    }

    /// <summary>Wraps the first count items of an array without copying; -1 takes the whole array.</summary>
    internal ArrayList(T[] items, int count, Equality<T> equality) : base(equality)
    {
        this.items = items ?? new T[0];
        this.count = count < 0 ? this.items.Length : count;
    }

    public ArrayList(int capacity) : this(null, capacity)
    {
    }

    public ArrayList() : this(null, 12)
    {
    }

    /// <summary>A copy of the items; empty for a null source (a code unit without usings).</summary>
    public static ArrayList<T> CopyOf(IEnumerable<T> source, Equality<T> equality)
    {
        var list = new ArrayList<T>(equality, 12);
        if (source == null)
        {
            return list;
        }
        foreach (T item in source)
        {
            list.Add(item);
        }
        return list;
    }

    public static ArrayList<T> Create(IEnumerable<T> source, Equality<T> equality) =>
        CopyOf(source, equality);

    public override int Count => count;

    public int Size => count;

    /// <summary>The backing array; only the first Count slots are in use.</summary>
    public T[] Items => items;

    public T[] Buffer => items;

    T[] IReadOnlyArray<T>.Array => items;

    public T Get(int index) => GetAt(index);

    public T this[int index]
    {
        get => GetAt(index);
        set => SetAt(index, value);
    }

    public void EnsureCapacity(int capacity)
    {
        if (capacity > items.Length)
        {
            Array.Resize(ref items, Math.Max(capacity, Math.Max(4, items.Length * 2)));
        }
    }

    public void TrimExcess()
    {
        if (count < items.Length)
        {
            Array.Resize(ref items, count);
        }
    }

    /// <summary>Sets the number of items, growing with default values or cutting off the tail.</summary>
    public void SetCount(int newCount)
    {
        EnsureCapacity(newCount);
        if (newCount < count)
        {
            Array.Clear(items, newCount, count - newCount);
        }
        count = newCount;
    }

    public override bool Add(T item)
    {
        EnsureCapacity(count + 1);
        items[count++] = item;
        return true;
    }

    public void Insert(int index, T item)
    {
        if (index < 0 || index > count)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }
        EnsureCapacity(count + 1);
        Array.Copy(items, index, items, index + 1, count - index);
        items[index] = item;
        count++;
    }

    /// <summary>
    /// Empties the list. Only slots holding references are cleared (for the collector): callers
    /// such as Triangulator keep reading a value-type list's Items after clearing it.
    /// </summary>
    public override void Clear()
    {
        if (System.Runtime.CompilerServices.RuntimeHelpers.IsReferenceOrContainsReferences<T>())
            Array.Clear(items, 0, count);
        count = 0;
    }

    /// <summary>Empties the list and drops its storage.</summary>
    public void Free()
    {
        items = new T[0];
        count = 0;
    }

    public void Reset() => Clear();

    /// <summary>Forgets the items without clearing their slots.</summary>
    public void ClearFast()
    {
        count = 0;
    }

    /// <summary>Appends count items of values starting at offset.</summary>
    public void Write(T[] values, int offset, int length)
    {
        EnsureCapacity(count + length);
        Array.Copy(values, offset, items, count, length);
        count += length;
    }

    public override bool Remove(T item)
    {
        int index = IndexOf(item);
        if (index < 0)
        {
            return false;
        }
        RemoveAt(index);
        return true;
    }

    public override T GetAt(int index)
    {
        if ((uint)index >= (uint)count)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }
        return items[index];
    }

    public override int IndexOf(T item)
    {
        for (int i = 0; i < count; i++)
        {
            if (ItemEquals(items[i], item))
            {
                return i;
            }
        }
        return -1;
    }

    public override void SetAt(int index, T item)
    {
        if ((uint)index >= (uint)count)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }
        items[index] = item;
    }

    public override T ReplaceAt(int index, T item)
    {
        T old = GetAt(index);
        items[index] = item;
        return old;
    }

    public override T RemoveAt(int index)
    {
        T old = GetAt(index);
        RemoveRange(index, 1);
        return old;
    }

    public override void RemoveRange(int index, int length)
    {
        if (index < 0 || length < 0 || index + length > count)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }
        Array.Copy(items, index + length, items, index, count - index - length);
        Array.Clear(items, count - length, length);
        count -= length;
    }

    public void RemoveSpan(int index, int length) => RemoveRange(index, length);

    /// <summary>Removes every item the filter accepts; returns the number removed.</summary>
    public int RemoveAll(Filter<T> filter)
    {
        int kept = 0;
        for (int i = 0; i < count; i++)
        {
            if (!filter(items[i]))
            {
                items[kept++] = items[i];
            }
        }
        int removed = count - kept;
        Array.Clear(items, kept, removed);
        count = kept;
        return removed;
    }

    public override T[] CopyTo(T[] array, int index = 0)
    {
        Array.Copy(items, 0, array, index, count);
        return array;
    }

    public override IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < count; i++)
        {
            yield return items[i];
        }
    }
}
