/*
 * Builds the shared behavior of a mutable indexed list from a few abstract positional operations
 * that subclasses supply. Membership is IndexOf, equality walks both lists with GetAt and
 * ItemEquals, and First and Last read the two ends. Bulk removal compacts the list in place with
 * ReplaceAt, then trims the tail once with RemoveRange.
 */
using System;

internal abstract class IndexedListBase<T0> : MutableSetBase<T0>, IIndexedList<T0>, IMutableList<T0>, ISequence<T0>, System.Collections.Generic.IEnumerable<T0>, System.Collections.IEnumerable, IMatchTest<T0>, IReadOnlyList<T0>, IEquatable<IReadOnlyList<T0>>
{
    protected IndexedListBase(Equality<T0> equality) : base(equality)
    {
    }

    public abstract T0 GetAt(int index);

    public abstract int IndexOf(T0 item);

    public abstract void SetAt(int index, T0 item);

    public abstract T0 RemoveAt(int index);

    public abstract void RemoveRange(int index, int count);

    public abstract T0 ReplaceAt(int index, T0 item);

    public override bool Contains(T0 item)
    {
        return IndexOf(item) >= 0;
    }

    public bool Equals(IReadOnlyList<T0> other)
    {
        if (other == null)
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        int count = Count;
        if (count != other.Length)
        {
            return false;
        }
        for (int i = 0; i < count; i++)
        {
            if (!ItemEquals(GetAt(i), other.GetAt(i)))
            {
                return false;
            }
        }
        return true;
    }

    public override T0 First()
    {
        // An empty list gives default(T0) rather than failing, so this result cannot tell an empty
        // list from one whose end holds the default value.
        return Count == 0 ? default(T0) : GetAt(0);
    }

    public override T0 Last()
    {
        return Count == 0 ? default(T0) : GetAt(Count - 1);
    }

    public override bool RemoveWhere(Filter<T0> filter)
    {
        // Survivors are compacted forward: for a, b, c, d with only b matching, c moves to slot 1
        // and d to slot 2, kept ends at 3, and RemoveRange(3, 1) drops the stale tail.
        int kept = 0;
        for (int i = 0; i < Count; i++)
        {
            T0 item = GetAt(i);
            if (!filter.Invoke(item))
            {
                // While nothing has been removed, a kept item is already in its slot, so no write
                // is needed.
                if (kept < i)
                {
                    ReplaceAt(kept, item);
                }
                kept++;
            }
        }
        int removed = Count - kept;
        RemoveRange(kept, removed);
        // Returns true only when at least one item matched the filter and was removed.
        return removed > 0;
    }
}
