internal sealed partial class LruCache<TData>
{
    int ISink<TData>.Capacity
    {
        get { return Capacity2; }
    }

    /// <summary>
    /// The value that marks an empty slot.
    /// </summary>
    TData ISink<TData>.Current
    {
        get { return EmptyValue; }
    }

    /// <summary>
    /// The occupied slot to reuse next, or -1.
    /// </summary>
    int ISink<TData>.Used
    {
        get { return EvictionCandidate; }
    }

    /// <summary>The number of slots; <see cref="KeyAt"/> takes 0 to Count - 1.</summary>
    public int Count
    {
        get { return mEntityCount; }
    }

    /// <summary>Evicts the key of a slot (see <see cref="RemoveAt"/>).</summary>
    public void EvictSlot(int entryIndex)
    {
        RemoveAt(entryIndex);
    }
}
