using System.Collections.Generic;

/// <summary>
/// A hash set that keeps its items in insertion order. Items are matched with the given hash and
/// equality (or comparison) functions, else with the default ones.
/// </summary>
internal sealed class KeyBuffer<T> : MutableSetBase<T>
{
    private readonly List<T> items;
    private readonly HashSet<T> index;

    private sealed class DelegateComparer : IEqualityComparer<T>
    {
        private readonly Equality<T> equality;
        private readonly Selector<T> hash;

        public DelegateComparer(Equality<T> equality, Selector<T> hash)
        {
            this.equality = equality;
            this.hash = hash;
        }

        public bool Equals(T x, T y) => equality != null ? equality(x, y) : EqualityComparer<T>.Default.Equals(x, y);

        public int GetHashCode(T item) => hash != null ? hash(item) : (item == null ? 0 : item.GetHashCode());
    }

    public KeyBuffer(Equality<T> equality, Selector<T> hash, int capacity) : base(equality)
    {
        items = new List<T>(capacity);
        // Without a hash function only the equality is known, so every item lands in one bucket.
        index = new HashSet<T>(new DelegateComparer(equality, hash ?? (equality != null ? (item => 0) : null)));
    }

    public KeyBuffer(Selector<T> hash, Equality<T> equality, int capacity) : this(equality, hash, capacity)
    {
    }

    public KeyBuffer(Comparison2<T> comparison, Selector<T> hash, int capacity) : this(hash, comparison, capacity)
    {
    }

    public KeyBuffer(Selector<T> hash, Comparison2<T> comparison, int capacity)
        : this((left, right) => comparison(left, right) == 0, hash, capacity)
    {
    }

    public KeyBuffer(Equality<T> equality, int capacity) : this(equality, null, capacity)
    {
    }

    public KeyBuffer(int capacity) : this((Equality<T>)null, null, capacity)
    {
    }

    public override int Count => items.Count;

    public override bool Contains(T item) => index.Contains(item);

    public override bool Add(T item)
    {
        if (!index.Add(item))
        {
            return false;
        }
        items.Add(item);
        return true;
    }

    public override bool Remove(T item)
    {
        if (!index.Remove(item))
        {
            return false;
        }
        IEqualityComparer<T> comparer = index.Comparer;
        items.RemoveAt(items.FindIndex(value => comparer.Equals(value, item)));
        return true;
    }

    public override void Clear()
    {
        items.Clear();
        index.Clear();
    }

    public void Reset() => Clear();

    public override IEnumerator<T> GetEnumerator() => items.GetEnumerator();
}
