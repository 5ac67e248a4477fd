/// <summary>
/// Assigns a stable index to each distinct object.
/// </summary>
/// <typeparam name="T">The object type.</typeparam>
internal sealed class ObjectIndex<T> where T : class
{
    /// <summary>
    /// The index of each object.
    /// </summary>
    private readonly CountSet<T, int> indices;

    /// <summary>
    /// The objects by index.
    /// </summary>
    private T[] items;

    /// <summary>
    /// Removes all objects.
    /// </summary>
    public void Clear()
    {
        // Slots are nulled rather than the array shrunk, so its capacity is reused, and Get on a
        // cleared index returns null.
        indices.Clear();
        for (int i = 0; i < items.Length; i++)
            items[i] = default(T);
    }

    /// <summary>
    /// Gets the object at the given index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns>The object or <c>null</c> if the index is out of range.</returns>
    public T Get(int index)
    {
        if (index < 0 || index >= items.Length)
            return default(T);

        return items[index];
    }

    /// <summary>
    /// Gets the index of the given object, adding it if it is new.
    /// </summary>
    /// <param name="item">The object.</param>
    /// <returns>The index.</returns>
    public int Add(T item)
    {
        int index;
        // An existing object keeps its index, so a duplicate add returns the first index without
        // growing.
        if ((index = indices.Get(item, -1)) < 0)
        {
            // Indices run from 0 in insertion order, because each new object gets the current
            // count.
            index = indices.Count;
            // Capacity is at least 12 and index + 1.
            items = ArrayUtil2<T>.Grow(items, index, MathUtil.Max(12L, index + 1L));
            items[index] = item;
            indices.Add(item, index);
        }

        return index;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectIndex{T}"/> class.
    /// </summary>
    internal ObjectIndex()
    {
        indices = new CountSet<T, int>(12);
        items = new T[0];
    }
}

/// <summary>
/// Describes a single tile entry.
/// </summary>
internal sealed class TileKey
{
    internal PrimitiveRange Kind;
    internal Vector3 Material;
    internal FloatVector4 Layer;
    internal int Width;
    internal int Group;
    internal Point Tint;
    internal float Weight;
    internal int Rank;
    internal BlendMode Mode;

    /// <summary>
    /// Initializes a new instance of the <see cref="TileKey"/> class.
    /// </summary>
    [Constructor]
    public TileKey()
    {
        Kind = PrimitiveRange.Empty;
        Material = Vector3.Zero;
        Layer = FloatVector4.Zero;
        Tint = Point.Zero;
        Mode = BlendMode.Normal;
    }
}

/// <summary>
/// Holds tile entries and gives them in sorted order.
/// </summary>
internal sealed class TileList
{
    /// <summary>
    /// The sorted order of the entries.
    /// </summary>
    private int[] order;

    /// <summary>
    /// The entries.
    /// </summary>
    private readonly ArrayList<TileKey> keys;

    /// <summary>
    /// Whether the order is up to date.
    /// </summary>
    private bool sorted;

    /// <summary>
    /// Gets the number of entries.
    /// </summary>
    /// <value>The number of entries.</value>
    public int Count => keys.Count;

    /// <summary>
    /// Adds the given entry.
    /// </summary>
    /// <param name="key">The entry.</param>
    public void Add(TileKey key)
    {
        keys.Add(key);
        sorted = false;
    }

    /// <summary>
    /// Removes all entries.
    /// </summary>
    public void Clear()
    {
        keys.Clear();
        // An empty list counts as sorted, so Sort does nothing; the order array is left stale but
        // covers no entries.
        sorted = true;
    }

    /// <summary>
    /// Gets the entry at the given position in sorted order.
    /// </summary>
    /// <param name="index">The position.</param>
    /// <returns>The entry.</returns>
    public TileKey Get(int index)
    {
        // Valid only after Sort; an Add without a Sort makes positions refer to an outdated order.
        return keys.GetAt(order[index]);
    }

    /// <summary>
    /// Sorts the entries.
    /// </summary>
    public void Sort()
    {
        if (sorted)
            return;

        sorted = true;
        int count = keys.Count;
        // The order array is reserved for count entries and reset to the identity before sorting
        // indices, so the keys themselves never move.
        order = ArrayUtil2<int>.Reserve(order, 0, count);
        for (int i = 0; i < count; i++)
            order[i] = i;
        ArrayUtil2<TileKey>.SortIndices(keys.Items, order, 0, count, Comparer);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TileList"/> class.
    /// </summary>
    internal TileList()
    {
        keys = new ArrayList<TileKey>(12);
    }

    /// <summary>
    /// Compares two entries.
    /// </summary>
    /// <param name="a">The first entry.</param>
    /// <param name="b">The second entry.</param>
    /// <returns>The comparison result.</returns>
    [HotPath]
    private static int Compare(TileKey a, TileKey b)
    {
        int result;
        // Entries with weight exactly 0 are separated from weighted entries first, then ordered by
        // group, rank and kind; equal keys compare as 0.
        if ((result = ArrayUtil.Compare(a.Weight == 0f, b.Weight == 0f)) != 0)
            return result;
        if ((result = ArrayUtil.Compare(a.Group, b.Group)) != 0)
            return result;
        if ((result = ArrayUtil.Compare(a.Rank, b.Rank)) != 0)
            return result;
        if ((result = a.Kind.CompareTo(b.Kind)) != 0)
            return result;
        return 0;
    }

    /// <summary>
    /// The entry comparison.
    /// </summary>
    [Singleton]
    private static readonly Comparison2<TileKey> Comparer = new Comparison2<TileKey>(Compare);
}
