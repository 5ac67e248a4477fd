using System;
using System.Collections.Generic;

/// <summary>
/// Gives each distinct item a stable id, starting at 1 in insertion order; id 0 means none.
/// </summary>
internal sealed class ObjectIndex2<T>
{
    private readonly Dictionary<T, int> ids;
    private readonly List<T> items;

    public int Count => items.Count;

    /// <summary>
    /// The id of the item; an unknown item gets the next id when add is true, else 0.
    /// </summary>
    public int IndexOf(T item, bool add)
    {
        int id;
        if (ids.TryGetValue(item, out id))
        {
            return id;
        }
        if (!add)
        {
            return 0;
        }
        items.Add(item);
        id = items.Count;
        ids.Add(item, id);
        return id;
    }

    /// <summary>The id of the item, as IndexOf; with add false (the default) an unknown item gives 0.</summary>
    public int GetId(T item, bool add = false) => IndexOf(item, add);

    /// <summary>The indexed items in id order.</summary>
    public T[] Items => items.ToArray();

    /// <summary>
    /// Adds the item and returns whether it was new; with unique false an equal item already
    /// indexed keeps its id but the new one is not added either.
    /// </summary>
    public bool Add(T item, bool unique)
    {
        int before = items.Count;
        IndexOf(item, true);
        return items.Count != before || !unique;
    }

    /// <summary>
    /// The item with the given id, or fallback when there is none.
    /// </summary>
    public T GetItem(int id, T fallback)
    {
        if (id < 1 || id > items.Count)
        {
            return fallback;
        }
        return items[id - 1];
    }

    internal ObjectIndex2(Equality<T> equals, Selector<T> hash)
    {
        ids = new Dictionary<T, int>(new DelegateComparer(equals, hash));
        items = new List<T>();
    }

    private sealed class DelegateComparer : IEqualityComparer<T>
    {
        private readonly Equality<T> equals;
        private readonly Selector<T> hash;

        public bool Equals(T a, T b) => equals != null ? equals(a, b) : EqualityComparer<T>.Default.Equals(a, b);

        public int GetHashCode(T item) => hash != null ? hash(item) : EqualityComparer<T>.Default.GetHashCode(item);

        internal DelegateComparer(Equality<T> equals, Selector<T> hash)
        {
            this.equals = equals;
            this.hash = hash;
        }
    }
}
