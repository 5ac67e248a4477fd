internal sealed partial class LruCache<TData>
{
    /// <summary>
    /// Drops the entry in the given slot; the callback writes it back first if needed.
    /// </summary>
    public void Evict(int entryIndex) => RemoveAt(entryIndex);
}
