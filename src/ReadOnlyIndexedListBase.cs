/*
 * Gives read-only indexed views the behavior of their mutable counterparts, built only on GetAt,
 * IndexOf and Count. Membership is IndexOf, and equality compares length, then each position with
 * ItemEquals. First and Last return default(T0) when empty, and CopyTo copies by position.
 */
using System;

internal abstract class ReadOnlyIndexedListBase<T0> : CollectionView<T0>, IReadOnlyList<T0>, ISequence<T0>, System.Collections.Generic.IEnumerable<T0>, System.Collections.IEnumerable, IEquatable<IReadOnlyList<T0>>
{
    protected ReadOnlyIndexedListBase(Equality<T0> equality) : base(equality)
    {
    }

    public abstract T0 GetAt(int index);

    public abstract int IndexOf(T0 item);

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
        return Count == 0 ? default(T0) : GetAt(0);
    }

    public override T0 Last()
    {
        return Count == 0 ? default(T0) : GetAt(Count - 1);
    }

    /// <summary>
    /// Writes Count items starting at index and returns the same array, so the caller must supply
    /// one with room from index onward.
    /// </summary>
    public override T0[] CopyTo(T0[] array, int index = 0)
    {
        int count = Count;
        for (int i = 0; i < count; i++)
        {
            array[index++] = GetAt(i);
        }
        return array;
    }
}
