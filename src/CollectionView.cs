using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Read-only base of the collections: counts, searches and copies through the enumerator, and
/// compares items with the equality or comparison given to the constructor.
/// </summary>
internal abstract class CollectionView<T> : ISequence<T>
{
    private readonly Equality<T> equality;
    private readonly Comparison2<T> comparison;

    protected CollectionView()
    {
    }

    protected CollectionView(Equality<T> equality)
    {
        this.equality = equality;
    }

    protected CollectionView(Comparison2<T> comparison)
    {
        this.comparison = comparison;
    }

    public abstract int Count { get; }

    public int Length
    {
        get { return Count; }
    }

    public abstract IEnumerator<T> GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected bool ItemEquals(T left, T right)
    {
        if (equality != null)
        {
            return equality(left, right);
        }
        if (comparison != null)
        {
            return comparison(left, right) == 0;
        }
        return EqualityComparer<T>.Default.Equals(left, right);
    }

    public virtual bool Contains(T item)
    {
        foreach (T value in this)
        {
            if (ItemEquals(value, item))
            {
                return true;
            }
        }
        return false;
    }

    public bool ContainsAll(IEnumerable<T> items)
    {
        foreach (T item in items)
        {
            if (!Contains(item))
            {
                return false;
            }
        }
        return true;
    }

    public bool ContainsAll(ISequence<T> items)
    {
        return ContainsAll((IEnumerable<T>) items);
    }

    public bool ContainsAll(IReadOnlyList<T> items)
    {
        return ContainsAll((IEnumerable<T>) items);
    }

    public virtual T First()
    {
        foreach (T value in this)
        {
            return value;
        }
        return default(T);
    }

    public virtual T Last()
    {
        T last = default(T);
        foreach (T value in this)
        {
            last = value;
        }
        return last;
    }

    public T[] ToArray()
    {
        return CopyTo(new T[Count], 0);
    }

    public T[] ToArray(Comparison2<T> order)
    {
        T[] array = ToArray();
        Array.Sort(array, (left, right) => order(left, right));
        return array;
    }

    public virtual T[] CopyTo(T[] array, int index = 0)
    {
        foreach (T value in this)
        {
            array[index++] = value;
        }
        return array;
    }
}
