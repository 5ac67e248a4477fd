using System.Collections.Generic;

/// <summary>
/// Dynamically sized array of items.
/// </summary>
internal sealed class GrowableList<T> : ItemSequenceBase<T>
{
    int capacity;
    int count;
    readonly T defaultValue;
    readonly Equality<T> equality;
    T[] items;

    public int Count => this.count;

    /// <summary>
    /// Finds an object in the list. Consider calling <see cref="GetItem(int)"/> and implementing an equals
    /// check outside instead.
    /// </summary>
    [HotPath] public bool Contains(T item)
    {
        // This scans the full capacity, not only the first count items, so when T's default value
        // is searched for, unused padding slots can match it.
        for (int x = 0; x < this.capacity; x++)
        {
            if (this.equality.Invoke(item, this.items[x]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reads outside the allocated storage return the default value rather than throwing. Slots
    /// between count and capacity also hold that default.
    /// </summary>
    [HotPath] public T GetItem(int index) => index < 0 || index >= this.capacity ? this.defaultValue : this.items[index];
    public override IEnumerator<T> GetEnumerator()
    {
        // Only the first count items are enumerated. When the helper returns null, an empty
        // enumerator is used.
        var s = ArrayUtil2<T>.Wrap(this.items, this.count, (Equality<T>)null);
        return s != null ? s.GetEnumerator() : new EmptyEnumerator<T>();
    }

    /// <summary>
    /// Assigns a value, growing the array when the index lies beyond it.
    /// </summary>
    /// <param name="index">Index to assign.</param>
    /// <param name="value">Value to assign.</param>
    public void SetItem(int index, T value)
    {
        // A negative index is not caught here and fails at the array write.
        if (index >= this.capacity)
        {
            this.Grow(index + 1);
        }

        // Count becomes one past the highest index ever set, so gaps below it hold the default
        // value.
        this.count = MathUtil.Max(this.count, index + 1);
        this.items[index] = value;
    }

    void Grow(int size)
    {
        int x = this.capacity;
        this.items = ArrayUtil2<T>.Grow(this.items, x, size);
        this.capacity = this.items.Length;

        // Slots added by growth are set to the default value, so reads of unset indexes agree with
        // out-of-range reads.
        for (; x < this.capacity; x++)
        {
            this.items[x] = this.defaultValue;
        }
    }
}
